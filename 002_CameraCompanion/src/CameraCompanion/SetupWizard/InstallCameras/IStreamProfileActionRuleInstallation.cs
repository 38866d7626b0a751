using System.Collections.Generic;
using System.Threading.Tasks;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;

namespace CameraCompanion.SetupWizard.InstallCameras
{
    /// <summary>
    /// Gives a camera the program's stream profiles and its recording rules (motion and continuous) on its storage.
    /// </summary>
    public interface IStreamProfileActionRuleInstallation
    {
        /// <summary>The install step: profiles on the camera, and recording rules on each prepared disk.</summary>
        Task InstallAsync(IEnumerable<InstallCamera> camerasSameSerial, IEnumerable<Disk> preparedDisks);

        /// <summary>Profiles and recording rules on the disk <paramref name="diskId"/> for one camera (its storage changed).</summary>
        Task InstallAsync(VapixCamera camera, string diskId);

        /// <summary>
        /// As <see cref="InstallAsync(VapixCamera, string)"/>, and brings back each recording rule the camera lacks and
        /// points each rule that records another stream profile at the program's own (the configuration check's errors).
        /// </summary>
        Task RepairAsync(VapixCamera camera, string diskId);
    }
}

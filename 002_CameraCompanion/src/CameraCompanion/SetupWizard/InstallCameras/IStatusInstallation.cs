/*
 * Declares two status steps: one for a group of cameras that share a serial, and one that updates
 * a device for a set of disk ids and can be cancelled.
 */
namespace CameraCompanion.SetupWizard.InstallCameras
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Vapix;

    public interface IStatusInstallation
    {
        Task InstallStatusAsync(IEnumerable<InstallCamera> camerasSameSerial);
        Task UpdateStatusAsync(VapixDevice device, IEnumerable<string> diskIds, CancellationToken ct);
    }
}

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// Reads the storage of the cameras chosen in the setup wizard and decides where each records.
    /// </summary>
    public interface IStorageSetupService
    {
        /// <summary>
        /// Sets on each camera whether it is installed already, its disks and the storage to use (an SD card, the
        /// network share, or none when it is to be a live view camera); the cameras in groups of one device each.
        /// </summary>
        Task<IEnumerable<WizardCamera>> RetrieveAndDetermineStorageSetupAsync(IEnumerable<WizardCamera> allCameras, CancellationToken ct);
    }
}

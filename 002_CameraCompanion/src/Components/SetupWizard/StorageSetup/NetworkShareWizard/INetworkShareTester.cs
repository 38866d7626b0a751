/*
 * Tests a network share from a given camera and reports the result as a status; the optional token
 * lets callers cancel the test.
 */
using CameraCompanion.SetupWizard;
using CameraCompanion.Devices.Storage;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard
{
    public interface INetworkShareTester
    {
        Task<NetworkShareStatus> TestShareAsync(NetworkShareInfo networkShareInfo, WizardCamera cameraToTest, CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// Default is the zero value, so an unset status reads as Default rather than Untested.
    /// </summary>
    public enum NetworkShareStatus
    {
        Default,
        Working,
        ContactError,
        Ok,
        MountError,
        WriteError,
        ReadError,
        GeneralError,
        Canceling,
        Canceled,
        Untested,
    }
}

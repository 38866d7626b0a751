/*
 * Two cancellable yes-or-no checks on a camera's ACAP: whether it is ready for one-time setup, and
 * whether it is waiting to be configured.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private
{
    using CameraCompanion.Cameras;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IOnetimeSetupStatusService
    {
        Task<bool> IsAcapReadyForOneTimeSetupAsync(Camera camera, CancellationToken ct);

        Task<bool> IsAcapWaitingToBeConfiguredAsync(Camera camera, CancellationToken ct);
    }
}

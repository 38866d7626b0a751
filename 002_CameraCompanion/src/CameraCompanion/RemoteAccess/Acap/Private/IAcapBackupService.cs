/*
 * Requests an ACAP backup on a camera and reports Ok, Failed, Canceled or Unknown.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private
{
    using CameraCompanion.Cameras;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IAcapBackupService
    {
        Task<AcapBackupRequestResult> RequestBackupAsync(Camera camera, CancellationToken ct);
    }
}

/*
 * Uploads the ACAP to a device, uploads it remotely, or removes it; UploadStartAsync and
 * RemoveAsync return an AcapStatus, UploadRemotelyAsync returns none, and both uploads take
 * AcapCharacteristics.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    using Telvonex.Vapix;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAcapUploadRemoveService
    {
        Task<AcapStatus> UploadStartAsync(VapixDevice device, AcapCharacteristics characteristics, CancellationToken ct);

        Task UploadRemotelyAsync(VapixDevice device, AcapCharacteristics characteristics, CancellationToken ct);

        Task<AcapStatus> RemoveAsync(VapixDevice device, CancellationToken ct);
    }
}

/*
 * Asynchronously looks up AcapCharacteristics for a camera; the upload calls in
 * IAcapUploadRemoveService take this type.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    using CameraCompanion.Cameras;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAcapCharacteristicsLookup
    {
        Task<AcapCharacteristics> GetAcapCharacteristicsAsync(Camera camera, CancellationToken ct);
    }
}

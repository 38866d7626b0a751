/*
 * Gets an ACAP version for a camera as a System.Version, given certificate data.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    using CameraCompanion.Cameras;
    using CameraCompanion.RemoteAccess.Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAcapVersionService
    {
        Task<System.Version> GetVersionAsync(Camera camera, CertificateData certificateData, CancellationToken ct);
    }
}

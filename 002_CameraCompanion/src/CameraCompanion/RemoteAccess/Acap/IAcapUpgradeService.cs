/*
 * Upgrades a camera's ACAP using the given certificate data and reports an AcapUpgradeStatus.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    using CameraCompanion.Cameras;
    using CameraCompanion.RemoteAccess.Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IAcapUpgradeService
    {
        Task<AcapUpgradeStatus> UpgradeAcapAsync(Camera camera, CertificateData certificateData, CancellationToken ct);
    }
}

/*
 * Reads and saves CertificateData in a remote store; both calls are asynchronous and can be
 * cancelled through the passed token.
 */
namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IRemoteStorageService
    {
        Task<CertificateData> GetStoredCertificatesAsync(CancellationToken ct);
        Task<CertificateData> SaveCertificatesAsync(CertificateData certificateData, CancellationToken ct);
    }
}

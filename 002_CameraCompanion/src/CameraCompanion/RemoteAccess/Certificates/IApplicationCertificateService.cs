/*
 * Asynchronously gets the application's X509 certificate, with a cancellation token.
 */
namespace CameraCompanion.RemoteAccess.Certificates
{
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IApplicationCertificateService
    {
        Task<X509Certificate2> GetApplicationCertificateAsync(CancellationToken ct);
    }
}

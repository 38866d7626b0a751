/*
 * Stores and retrieves certificate data: reads the stored certificates, saves the application
 * certificate or a device certificate keyed by serial number, and clears a certificate cache.
 */
namespace CameraCompanion.RemoteAccess.Certificates
{
    using Telvonex.RemoteAccess.Connection;
    using CameraCompanion.Devices;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    public interface ICertificateDataService
    {
        Task<CertificateData> GetStoredCertificatesAsync(CancellationToken ct);

        Task SaveApplicationCertificateAsync(X509Certificate2 applicationCertificate, CancellationToken ct);

        Task SaveDeviceCertificateAsync(DeviceSerialNumber serialNumber, DeviceCertificate deviceCertificate, CancellationToken ct);

        Task ClearCertificateCacheAsync();
    }
}

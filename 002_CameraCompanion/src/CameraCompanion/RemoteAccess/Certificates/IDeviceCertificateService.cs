/*
 * Fetches a device certificate by serial number, and adds a certificate fingerprint string for
 * that serial number.
 */
namespace CameraCompanion.RemoteAccess.Certificates
{
    using Telvonex.RemoteAccess.Connection;
    using CameraCompanion.Devices;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDeviceCertificateService
    {
        Task<DeviceCertificate> GetDeviceCertificateAsync(DeviceSerialNumber serialNumber, CancellationToken ct);

        Task AddDeviceCertificateFingerprintAsync(DeviceSerialNumber serialNumber, string certificateFingerprint, CancellationToken ct);
    }
}

/*
 * Looks up and records device certificates by serial number on top of the certificate data
 * service. Reads therefore use its cached copy, and writes go through its locked save.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.RemoteAccess.Connection;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    internal class DeviceCertificateService : IDeviceCertificateService
    {
        private readonly ICertificateDataService certificateDataService;

        public DeviceCertificateService(ICertificateDataService certificateDataService)
        {
            this.certificateDataService = certificateDataService;
        }

        public async Task<DeviceCertificate> GetDeviceCertificateAsync(DeviceSerialNumber serialNumber,
            CancellationToken ct)
        {
            var certificateData = await certificateDataService.GetStoredCertificatesAsync(ct);
            // A missing serial is treated as an error rather than returned as null. The message
            // uses the serial number's explicit string conversion.
            if (certificateData.DeviceCertificates.TryGetValue(serialNumber, out var deviceCertificate))
            {
                return deviceCertificate;
            }

            throw new CertificateException("No certificate for: " + (string)serialNumber);
        }

        public Task AddDeviceCertificateFingerprintAsync(DeviceSerialNumber serialNumber, string certificateFingerPrint, CancellationToken ct)
        {
            Parameter.RequiresNotNull(certificateFingerPrint);
            // The fingerprint is wrapped in a new DeviceCertificate. Saving it adds the
            // certificate, or replaces any certificate already held for this serial.
            return certificateDataService.SaveDeviceCertificateAsync(serialNumber, new DeviceCertificate(certificateFingerPrint), ct);
        }
    }
}

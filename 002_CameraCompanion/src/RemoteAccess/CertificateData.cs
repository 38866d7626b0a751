using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using CameraCompanion.Devices;
using Telvonex.RemoteAccess.Connection;

namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// The certificates kept in the user's remote storage: the application's own and one per device, with the
    /// storage's version of them (null until they are stored).
    /// </summary>
    public class CertificateData
    {
        public CertificateData(X509Certificate2 applicationCertificate, ConcurrentDictionary<DeviceSerialNumber, DeviceCertificate> deviceCertificates, int? version)
        {
            ApplicationCertificate = applicationCertificate;
            DeviceCertificates = deviceCertificates;
            Version = version;
        }

        public X509Certificate2 ApplicationCertificate { get; private set; }

        public ConcurrentDictionary<DeviceSerialNumber, DeviceCertificate> DeviceCertificates { get; private set; }

        public int? Version { get; private set; }
    }
}

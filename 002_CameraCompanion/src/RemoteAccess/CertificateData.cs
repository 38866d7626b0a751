using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using Telvonex.RemoteAccess.Connection;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// The certificates of remote access that are kept in the user's internet storage: the application's certificate and
    /// each device's, with the storage version they were read at (none when not stored yet).
    /// </summary>
    public class CertificateData
    {
        public CertificateData(X509Certificate2 applicationCertificate,
            ConcurrentDictionary<DeviceSerialNumber, DeviceCertificate> deviceCertificates, int? version)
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

/*
 * Turns on SSL over a stream for a device, given its serial number and the application
 * certificate, and returns a stream wrapper.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    using CameraCompanion.Devices;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;

    internal interface ISslConnectionService
    {
        Task<IStreamWrapper> TurnOnSslConnectionAsync(IStreamWrapper stream, DeviceSerialNumber deviceSerialNumber, X509Certificate2 applicationCertificate);
    }
}

/*
 * Configures a token over a setup stream, given the camera's serial number and a client
 * certificate.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    using CameraCompanion.Devices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Security.Cryptography.X509Certificates;

    internal interface ITokenConfigurationService
    {
        Task ConfigureAsync(DeviceSerialNumber cameraSerial, IStreamWrapper stream, X509Certificate2 clientCertificate, CancellationToken ct);
    }
}

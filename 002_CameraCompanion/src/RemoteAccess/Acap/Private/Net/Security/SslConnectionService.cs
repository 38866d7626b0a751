namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    using System;
    using System.IO;
    using System.Net.Security;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using CameraCompanion.Devices;
    using CameraCompanion.RemoteAccess.Private;

    /// <summary>
    /// Turns the connection to a camera's Remote Access ACAP into a TLS connection: the application shows its certificate, and
    /// the camera must show a certificate issued to its serial number (the ACAP's own, which no authority signs).
    /// </summary>
    internal class SslConnectionService : ISslConnectionService
    {
        private readonly Func<Stream, IStreamWrapper> streamWrapperProvider;

        public SslConnectionService(Func<Stream, IStreamWrapper> streamWrapperProvider)
        {
            this.streamWrapperProvider = streamWrapperProvider;
        }

        public async Task<IStreamWrapper> TurnOnSslConnectionAsync(IStreamWrapper stream, DeviceSerialNumber deviceSerialNumber, X509Certificate2 applicationCertificate)
        {
            Parameter.RequiresNotNull(stream, nameof(stream));
            Parameter.RequiresNotNull(deviceSerialNumber, nameof(deviceSerialNumber));
            Parameter.RequiresNotNull(applicationCertificate, nameof(applicationCertificate));

            var sslStream = new SslStream(stream.GetInnerStream(), false, IsDeviceCertificate, (sender, host, certificates, remote, issuers) => applicationCertificate);
            try
            {
                await sslStream.AuthenticateAsClientAsync(deviceSerialNumber.ToString(), new X509CertificateCollection { applicationCertificate }, SslProtocols.None, false);
            }
            catch (AuthenticationException e)
            {
                sslStream.Dispose();
                throw new RemoteAccessSetupException("Could not open a secure connection to the Remote Access ACAP of " + deviceSerialNumber, e);
            }
            catch (IOException)
            {
                sslStream.Dispose();
                throw;
            }

            return streamWrapperProvider(sslStream);
        }

        private static bool IsDeviceCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // The ACAP's certificate is its own: no authority vouches for it, but it must be issued to the camera asked for.
            var accepted = certificate != null && (errors & ~SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.None;
            if (!accepted)
            {
                Log.Warn("The Remote Access ACAP's certificate is refused: {0} ({1})", certificate == null ? "none" : certificate.Subject, errors);
            }

            return accepted;
        }
    }
}

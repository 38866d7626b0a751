/*
 * Configures the remote access service on a camera over one SSL connection and reports
 * Successfully or Failed. SetupRemoteAccessAsync creates a TCP client, loads the application
 * certificate and hands both to ConfigureSetupRemoteAccessAsync. That method resolves the camera
 * address, connects to the configuration port and upgrades the stream to SSL using the camera
 * serial number and certificate. It then runs the salt, address and token configuration steps, in
 * that order, on the same stream. The exception types caught in SetupRemoteAccessAsync are logged
 * and become Failed, so callers get a result instead of an exception in those cases.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Common.Net;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Acap.Private.Net;
using CameraCompanion.RemoteAccess.Acap.Private.Net.Security;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class AcapConfigurationService : IAcapConfigurationService
    {
        /// <summary>
        /// TCP port that all three configuration steps are sent to. The backup service in
        /// AcapBackupService connects to a different port.
        /// </summary>
        private const int AcapConfigurationPort = 2902;
        private readonly ITokenConfigurationService tokenConfigurationService;
        private readonly IAddressConfigurationService addressConfigurationService;
        private readonly Func<ITcpClientWrapper> tcpClientWrapperProvider;
        private readonly ISslConnectionService sslConnectionService;
        private readonly IApplicationCertificateService applicationCertificateService;
        private readonly ISaltConfigurationService saltConfigurationService;
        private readonly IDnsAddressResolver dnsAddressResolver;

        public AcapConfigurationService(
            ITokenConfigurationService tokenConfigurationService,
            IAddressConfigurationService addressConfigurationService,
            Func<ITcpClientWrapper> tcpClientWrapperProvider,
            ISslConnectionService sslConnectionService,
            IApplicationCertificateService applicationCertificateService,
            ISaltConfigurationService saltConfigurationService,
            IDnsAddressResolver dnsAddressResolver)
        {
            this.tokenConfigurationService = tokenConfigurationService;
            this.addressConfigurationService = addressConfigurationService;
            this.tcpClientWrapperProvider = tcpClientWrapperProvider;
            this.sslConnectionService = sslConnectionService;
            this.applicationCertificateService = applicationCertificateService;
            this.saltConfigurationService = saltConfigurationService;
            this.dnsAddressResolver = dnsAddressResolver;
        }

        public async Task<RemoteAccessInstallationResult> SetupRemoteAccessAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            // The client is created outside the try, so the using disposes it on every path,
            // including each caught failure.
            using (var client = tcpClientWrapperProvider())
            {
                try
                {
                    // The certificate is loaded before any connection is attempted, so a
                    // CertificateException gives Failed without touching the network.
                    var applicationCertificate = await applicationCertificateService.GetApplicationCertificateAsync(ct);
                    await ConfigureSetupRemoteAccessAsync(camera, client, applicationCertificate, ct);
                    // Successfully is returned only when all three configuration steps complete
                    // without throwing.
                    return RemoteAccessInstallationResult.Successfully;
                }
                catch (SocketException socketException)
                {
                    Log.Warn("Failed to access socket: {0}. {1}", camera, socketException);
                    return RemoteAccessInstallationResult.Failed;
                }
                catch (ObjectDisposedException disposedException)
                {
                    Log.Warn("Object was disposed: {0}. {1}", camera, disposedException);
                    return RemoteAccessInstallationResult.Failed;
                }
                catch (OperationCanceledException operationCanceledException)
                {
                    Log.Warn("Operation was cancelled: {0}. {1}", camera, operationCanceledException);
                    return RemoteAccessInstallationResult.Failed;
                }
                catch (IOException ioException)
                {
                    Log.Warn("An existing connection was forcibly closed by the remote host: {0}. {1}", camera,
                        ioException);
                    return RemoteAccessInstallationResult.Failed;
                }
                catch (RemoteAccessSetupException setupException)
                {
                    Log.Warn("Could not configure Remote Access ACAP: {0}. {1}", camera, setupException);
                    return RemoteAccessInstallationResult.Failed;
                }
                catch (CertificateException certificateException)
                {
                    Log.Warn("Could not configure due to certificate error: {0}", certificateException);
                    return RemoteAccessInstallationResult.Failed;
                }
            }
        }

        private async Task ConfigureSetupRemoteAccessAsync(Camera camera, ITcpClientWrapper client,
            X509Certificate2 applicationCertificate, CancellationToken ct)
        {
            var cameraIp = await GetCameraIpAddressAsync(camera);
            // The client passed in is not yet connected, and this is the only place it is
            // connected.
            await client.ConnectAsync(cameraIp, AcapConfigurationPort, ct);
            var deviceSerialNumber = new DeviceSerialNumber(camera.SerialNumber);
            using (var sslStream =
                await sslConnectionService.TurnOnSslConnectionAsync(client.GetStream(), deviceSerialNumber,
                    applicationCertificate))
            {
                // The three steps share one stream and run strictly in sequence. If one throws,
                // the later ones are skipped and the stream is still disposed.
                await saltConfigurationService.ConfigureAsync(sslStream, ct);
                await addressConfigurationService.ConfigureAsync(sslStream, ct);
                // The token step is the only one that also receives the serial number and the
                // application certificate.
                await tokenConfigurationService.ConfigureAsync(deviceSerialNumber, sslStream, applicationCertificate,
                    ct);
            }
        }

        private async Task<IPAddress> GetCameraIpAddressAsync(Camera camera)
        {
            // A literal IP address is used as is, and no DNS lookup is made.
            if (IPAddress.TryParse(camera.Address, out var ipAddress))
            {
                return ipAddress;
            }

            string resolvedAddress;
            try
            {
                resolvedAddress = await dnsAddressResolver.ResolveIPAddressAsync(camera.Address);
            }
            catch (DnsAddressResolveException dnsException)
            {
                throw new RemoteAccessSetupException($"Failed to resolve host name for {camera.Address} {{0}}",
                    dnsException);
            }
            catch (InvalidOperationException invalidException)
            {
                throw new RemoteAccessSetupException($"Failed to resolve host name for {camera.Address} {{0}}",
                    invalidException);
            }

            // The resolved string must parse as an IP address. Otherwise a
            // RemoteAccessSetupException without an inner exception is thrown.
            if (IPAddress.TryParse(resolvedAddress, out ipAddress))
            {
                return ipAddress;
            }

            throw new RemoteAccessSetupException($"Failed to get camera ip address: {camera.Address}", null);
        }
    }
}

/*
 * Asks a camera to create a backup through its remote access service and reports Ok, Failed,
 * Canceled or Unknown. RequestBackupAsync loads the application certificate and then picks one of
 * two paths. Cameras reported as remote are handled by the remote access backup service, using the
 * serial number. Locally connected cameras get a direct TCP connection to the service port. That
 * connection is upgraded to SSL with the camera serial number and certificate, a fixed four-byte
 * request is written, and a two-byte reply is mapped to a result. The exception types listed at
 * the top are caught from every step, logged and turned into a result instead of being thrown.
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
using Telvonex.RemoteAccess;
using Telvonex.RemoteAccess.Backup;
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
    internal class AcapBackupService : IAcapBackupService
    {
        private const int AcapServicePort = 2905;
        /// <summary>
        /// The reply is read into a buffer of exactly this many bytes, and only those two bytes are
        /// inspected.
        /// </summary>
        private const int ExpectedResponseLength = 2;
        /// <summary>
        /// Reply codes expected in the second reply byte, with the first byte equal to
        /// EmptyMessageLength. A reply of 0, 8 means Ok and 0, 9 means Failed.
        /// </summary>
        private const int SuccessResponseId = 8;
        private const int FailResponseId = 9;
        private const byte EmptyMessageLength = 0;
        /// <summary>
        /// Two-byte request identifier. SendBackupRequestAsync follows it with two
        /// EmptyMessageLength bytes, so the frame written is 0, 7, 0, 0.
        /// </summary>
        private readonly byte[] backupRequestId = { 0, 7 };
        /// <summary>
        /// Invoked once per local backup, so each request gets its own client, which is disposed
        /// when that request ends.
        /// </summary>
        private readonly Func<ITcpClientWrapper> tcpClientWrapperProvider;
        private readonly ISslConnectionService sslConnectionService;
        private readonly IApplicationCertificateService applicationCertificateService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly IRemoteAccessBackupService remoteAccessBackupService;
        private readonly IDnsAddressResolver dnsAddressResolver;

        public AcapBackupService(
            Func<ITcpClientWrapper> tcpClientWrapperProvider,
            ISslConnectionService sslConnectionService,
            IApplicationCertificateService applicationCertificateService,
            IRemoteAccessInformationService remoteAccessInformationService,
            IRemoteAccessBackupService remoteAccessBackupService,
            IDnsAddressResolver dnsAddressResolver)
        {
            this.tcpClientWrapperProvider = tcpClientWrapperProvider;
            this.sslConnectionService = sslConnectionService;
            this.applicationCertificateService = applicationCertificateService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.remoteAccessBackupService = remoteAccessBackupService;
            this.dnsAddressResolver = dnsAddressResolver;
        }

        public Task<AcapBackupRequestResult> RequestBackupAsync(Camera camera, CancellationToken ct)
        {
            // Runs before Log.Context is entered, so a null camera is rejected outside the catch
            // blocks below rather than turned into a result.
            Parameter.RequiresNotNull(camera);

            // The catch list inside this delegate is what turns failures into results. Exception
            // types not listed still propagate to the caller.
            return Log.Context(async () =>
            {
                Log.Info("Create Remote Access ACAP backup requested. {0}", camera);
                try
                {
                    // The certificate is fetched before the path is chosen. A CertificateException
                    // therefore gives Failed even for remote cameras, which never use it.
                    var applicationCertificate = await applicationCertificateService.GetApplicationCertificateAsync(ct);
                    return await SendBackupRequestAsync(camera, applicationCertificate, ct);
                }
                catch (SocketException socketException)
                {
                    Log.Warn("Failed to access socket: {0}. {1}", camera, socketException);
                    return AcapBackupRequestResult.Failed;
                }
                catch (ObjectDisposedException objectDisposedException)
                {
                    Log.Warn("Object was disposed: {0}. {1}", camera, objectDisposedException);
                    return AcapBackupRequestResult.Failed;
                }
                catch (OperationCanceledException operationCancelledException)
                {
                    Log.Warn("Operation was canceled: {0}. {1}", camera, operationCancelledException);
                    return AcapBackupRequestResult.Canceled;
                }
                catch (IOException ioException)
                {
                    Log.Warn("An existing connection was forcibly closed by the remote host: {0}. {1}", camera,
                        ioException);
                    return AcapBackupRequestResult.Failed;
                }
                catch (RemoteAccessSetupException remoteAccessSetupException)
                {
                    Log.Warn("Remote Access ACAP backup failed. {0}. {1}", camera, remoteAccessSetupException);
                    return AcapBackupRequestResult.Failed;
                }
                catch (AcapBackupException backupException)
                {
                    Log.Warn("Remote Access ACAP backup failed. {0}. {1}", camera, backupException);
                    return AcapBackupRequestResult.Failed;
                }
                catch (CertificateException certificateException)
                {
                    Log.Warn("Could not fetch client certificate. {0}. {1}", camera, certificateException);
                    return AcapBackupRequestResult.Failed;
                }
            });
        }

        private async Task<AcapBackupRequestResult> SendBackupRequestAsync(Camera camera,
            X509Certificate2 applicationCertificate, CancellationToken ct)
        {
            // IsRemote alone decides the path. The certificate is passed on only to the direct
            // connection.
            return remoteAccessInformationService.IsRemote(camera)
                ? await SendBackupRemoteAsync(camera, ct)
                : await SendBackupLocallyConnectedAsync(camera, applicationCertificate, ct);
        }

        private async Task<AcapBackupRequestResult> SendBackupRemoteAsync(Camera camera, CancellationToken ct)
        {
            // The remote service answers with a plain true or false, so this path can yield Ok or
            // Failed but never Unknown.
            var requestSucceeded = await remoteAccessBackupService.BackupRequestAsync(camera.SerialNumber, ct);
            if (requestSucceeded)
            {
                Log.Info("Remote Access ACAP backup successfully created. {0}", camera);
                return AcapBackupRequestResult.Ok;
            }

            Log.Warn("Remote Access ACAP backup failed to be created. {0}", camera);
            return AcapBackupRequestResult.Failed;
        }

        private async Task<AcapBackupRequestResult> SendBackupLocallyConnectedAsync(Camera camera,
            X509Certificate2 applicationCertificate, CancellationToken ct)
        {
            // The address is resolved before a client is created, so a resolution failure never
            // opens a connection.
            var cameraIp = await GetCameraIpAddressAsync(camera);

            using (var client = tcpClientWrapperProvider())
            {
                await client.ConnectAsync(cameraIp, AcapServicePort, ct);
                var deviceSerialNumber = new DeviceSerialNumber(camera.SerialNumber);
                // The SSL stream is disposed before the TCP client it wraps. Both are disposed
                // whether the exchange returns or throws.
                using (var sslStream = await sslConnectionService.TurnOnSslConnectionAsync(client.GetStream(),
                    deviceSerialNumber, applicationCertificate))
                {
                    // The request must be fully written before the reply is read on the same
                    // stream.
                    await SendBackupRequestAsync(sslStream, ct);
                    return await ReadBackupResponseAsync(sslStream, camera, ct);
                }
            }
        }


        private async Task SendBackupRequestAsync(IStreamWrapper sslStream, CancellationToken ct)
        {
            // The identifier bytes are followed by two zero length bytes, because the request
            // carries no payload.
            var toSend = new byte[] { backupRequestId[0], backupRequestId[1], EmptyMessageLength, EmptyMessageLength };
            await WriteAsync(sslStream, toSend, ct);
        }

        private static async Task WriteAsync(IStreamWrapper sslStream, byte[] buffer, CancellationToken ct)
        {
            Parameter.RequiresNotNull(sslStream);
            Parameter.RequiresNotNull(buffer);
            try
            {
                await sslStream.WriteAsync(buffer, 0, buffer.Length, ct);
            }
            catch (OperationCanceledException cancelledException)
            {
                Log.Info("Write to communication stream was cancelled.");
                throw new AcapBackupException("Write to communication stream was cancelled.", cancelledException);
            }
            catch (RemoteAccessException remoteAccessException)
            {
                Log.Debug("Write to communication stream failed: {0}", remoteAccessException);
                throw new AcapBackupException("Write to communication stream failed: {0}", remoteAccessException);
            }
        }

        private static async Task<AcapBackupRequestResult> ReadBackupResponseAsync(IStreamWrapper sslStream,
            Camera camera, CancellationToken ct)
        {
            var responseBuffer = new byte[ExpectedResponseLength];
            // Exceptions from the read are not caught here and go straight to the catch list in
            // RequestBackupAsync.
            await sslStream.ReadAsync(responseBuffer, 0, responseBuffer.Length, ct);
            // For example, a reply of 0, 8 returns Ok here, and 0, 9 falls to the next check and
            // returns Failed.
            if (responseBuffer[0] == EmptyMessageLength && responseBuffer[1] == SuccessResponseId)
            {
                Log.Info("Remote Access ACAP backup successfully created for. {0}", camera);
                return AcapBackupRequestResult.Ok;
            }
            if (responseBuffer[0] == EmptyMessageLength && responseBuffer[1] == FailResponseId)
            {
                Log.Warn("Got response failed while requesting Remote Access ACAP backup. {0}", camera);
                return AcapBackupRequestResult.Failed;
            }
            // Any other pair, such as 1, 8 or 0, 7, ends here as Unknown.
            Log.Warn("Unknown Remote Access ACAP backup response. Could not create backup. {0}", camera);
            return AcapBackupRequestResult.Unknown;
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
                // Only the two exception types below are wrapped. Any other exception from the
                // resolver propagates unchanged.
                resolvedAddress = await dnsAddressResolver.ResolveIPAddressAsync(camera.Address);
            }
            catch (DnsAddressResolveException dnsException)
            {
                throw new AcapBackupException($"Failed to resolve host name for {camera.Address} {{0}}", dnsException);
            }
            catch (InvalidOperationException invalidException)
            {
                throw new AcapBackupException($"Failed to resolve host name for {camera.Address} {{0}}", invalidException);
            }


            // The resolver's string must itself parse as an IP address. Otherwise an
            // AcapBackupException without an inner exception is thrown, and the caller reports
            // Failed.
            if (IPAddress.TryParse(resolvedAddress, out ipAddress))
            {
                return ipAddress;
            }

            throw new AcapBackupException($"Failed to get camera ip address {camera.Address}", null);
        }
    }
}

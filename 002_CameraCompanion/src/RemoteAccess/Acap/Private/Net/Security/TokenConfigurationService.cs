/*
 * Runs the token step of ACAP setup over an already open stream. It generates a password, sends it
 * with its salt as a Signature request, and takes the raw reply as the signature. It passes the
 * serial, signature, password and salt to the credentials resolver to obtain OAuth credentials. It
 * then writes the token and secret back as a SetDeviceCredentials request. Each write is followed
 * by reading its reply before the next step. Any reply other than ConfigurationReceived throws
 * RemoteAccessSetupException, while resolver exceptions propagate unchanged.
 */
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Web;
using Telvonex.Web.OAuth;
using Telvonex.Web.Unil;
using CameraCompanion.Devices;
using CameraCompanion.RemoteAccess.Acap.Private.Net.Security.OAuth;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    internal class TokenConfigurationService : ITokenConfigurationService
    {
        private readonly IMessageWriter writer;
        private readonly IMessageReader reader;
        private readonly IPasswordGenerator passwordGenerator;
        private readonly IOAuthCredentialsResolver credentialsResolver;

        public TokenConfigurationService(IMessageWriter writer,
                                         IMessageReader reader,
                                         IPasswordGenerator passwordGenerator,
                                         IOAuthCredentialsResolver credentialsResolver
            )
        {
            this.writer = writer;
            this.reader = reader;
            this.passwordGenerator = passwordGenerator;
            this.credentialsResolver = credentialsResolver;
        }

        public async Task ConfigureAsync(DeviceSerialNumber cameraSerial,
                                         IStreamWrapper stream,
                                         X509Certificate2 clientCertificate,
                                         CancellationToken ct)
        {
            Parameter.RequiresNotNull(clientCertificate, nameof(clientCertificate));
            Parameter.RequiresNotNull(stream, nameof(stream));

            // A new password is generated on every call, so each configuration run gives the ACAP
            // and the web service a fresh pair.
            var password = passwordGenerator.GeneratePassword();

            // This must run before the credentials lookup, because the web user is created from
            // the signature the ACAP returns here.
            var signature = await SendPasswordAsync(stream, ct, password);

            var credentials = await GetDeviceCredentialsAsync(password, signature, cameraSerial, clientCertificate, ct);

            var response = await SendDeviceCredentialsAsync(stream, ct, credentials);
            if (response.ResponseCode != ResponseCode.ConfigurationReceived)
            {
                throw new RemoteAccessSetupException("An error occured while writing token credentials to ACAP");
            }
        }

        private async Task<SetupResponse> SendDeviceCredentialsAsync(IStreamWrapper stream,
                                                                     CancellationToken ct,
                                                                     OAuthCredentials credentials)
        {
            // The token and secret are joined with an ampersand; for example, token "abc" and
            // secret "xyz" become "abc&xyz".
            var deviceCredentials = string.Format(CultureInfo.InvariantCulture, "{0}&{1}", credentials.Token, credentials.Secret);
            await writer.WriteAsync(CreateCredentialsRequest(deviceCredentials), stream, ct);
            // The response is returned unchecked; ConfigureAsync inspects its code.
            var response = await reader.ReadAsync(stream, ct);
            return response;
        }

        private static SetupRequest CreateCredentialsRequest(string deviceCredentials)
        {
            return new SetupRequest(AcapRequestType.SetDeviceCredentials, deviceCredentials);
        }

        private async Task<Signature> SendPasswordAsync(IStreamWrapper stream, CancellationToken ct, RemotePassword password)
        {
            var signatureRequest = CreateSignatureRequest(password);
            await writer.WriteAsync(signatureRequest, stream, ct);

            var signatureResponse = await reader.ReadAsync(stream, ct);
            if (signatureResponse.ResponseCode != ResponseCode.ConfigurationReceived)
            {
                throw new RemoteAccessSetupException("An error occured while sending password to ACAP");
            }

            // The whole raw message of the reply becomes the signature hash, not just a part of
            // it.
            return new Signature(signatureResponse.RawMessage);
        }

        private async Task<OAuthCredentials> GetDeviceCredentialsAsync(RemotePassword password,
                                                                       Signature signature,
                                                                       DeviceSerialNumber cameraSerial,
                                                                       X509Certificate2 clientCertificate,
                                                                       CancellationToken ct)
        {
            // The camera serial is carried over to the web library's serial type through its
            // string form.
            var createDeviceUserParameters = new CreateUserParameters(new Telvonex.Web.DeviceSignalChannel.DeviceSerialNumber(cameraSerial.ToString()),
                                                                      signature.Hash,
                                                                      password.Password,
                                                                      password.Salt);

            return await credentialsResolver.GetOAuthCredentialsAsync(createDeviceUserParameters, clientCertificate, ct);
        }

        private static SetupRequest CreateSignatureRequest(RemotePassword password)
        {
            // The payload is RemotePassword's string form, for example "Password=p&Salt=s".
            return new SetupRequest(AcapRequestType.Signature, password.ToString());
        }
    }
}

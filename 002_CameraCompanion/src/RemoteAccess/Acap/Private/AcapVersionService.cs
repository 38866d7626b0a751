/*
 * Fetches the version of the Remote Access ACAP on a camera from a remote version service. It
 * checks that the certificate data carries an application certificate, then gets token
 * credentials. It passes both, with the camera's serial number, to
 * IRemoteAccessAcapVersionService.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.Data;
using Telvonex.Web.DeviceSignalChannel;
using Telvonex.Web.OAuth;
using Telvonex.Web.WebService;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.SignIn.OAuth;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class AcapVersionService : IAcapVersionService
    {
        private readonly ITokenCredentialsService tokenCredentialsService;

        private readonly IRemoteAccessAcapVersionService remoteAccessAcapVersionService;

        public AcapVersionService(ITokenCredentialsService tokenCredentialsService, IRemoteAccessAcapVersionService remoteAccessAcapVersionService)
        {
            this.tokenCredentialsService = tokenCredentialsService;
            this.remoteAccessAcapVersionService = remoteAccessAcapVersionService;
        }

        public async Task<Version> GetVersionAsync(Camera camera, CertificateData certificateData, CancellationToken ct)
        {
            var applicationCertificate = certificateData.ApplicationCertificate;

            // A null application certificate stops the call with CertificateException before any
            // credentials are requested or the remote service is contacted.
            if (applicationCertificate == null)
            {
                throw new CertificateException("Certificate is null or does not exist.");
            }

            TokenCredentials tokenCredentials = this.tokenCredentialsService.GetCredentials();

            // The serial number is wrapped in DeviceSerialNumber, and the version comes straight
            // from the remote service.
            return await this.remoteAccessAcapVersionService.GetVersionAsync(new DeviceSerialNumber(camera.SerialNumber), applicationCertificate, tokenCredentials, ct);
        }
    }
}

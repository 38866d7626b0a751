namespace CameraCompanion.RemoteAccess.Private
{
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using CameraCompanion.Devices;
    using CameraCompanion.RemoteAccess.Certificates;
    using CameraCompanion.SignIn.OAuth;
    using Telvonex.RemoteAccess.Connection;
    using Telvonex.RemoteAccess.PeerToPeer;
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Class for providing credentials needed for Web Service.
    /// </summary>
    internal class WebServiceCredentialsService : IWebServiceCredentialsService
    {
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IApplicationCertificateService applicationCertificateService;
        private readonly IDeviceCertificateService deviceCertificateService;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceCredentialsService"/> class.
        /// </summary>
        /// <param name="tokenCredentialsService">The token credentials service.</param>
        /// <param name="applicationCertificateService">The application certificate service.</param>
        /// <param name="deviceCertificateService">The device certificate service.</param>
        public WebServiceCredentialsService(ITokenCredentialsService tokenCredentialsService, IApplicationCertificateService applicationCertificateService, IDeviceCertificateService deviceCertificateService)
        {
            this.tokenCredentialsService = tokenCredentialsService;
            this.applicationCertificateService = applicationCertificateService;
            this.deviceCertificateService = deviceCertificateService;
        }

        /// <summary>
        /// Gets the web service credentials, i.e the current applications certificate and credentials.
        /// </summary>
        /// <returns>Returns the web service credentials needed.</returns>
        public async Task<WebServiceCredentials> GetWebServiceCredentialsAsync()
        {
            X509Certificate2 applicationCertificate;
            try
            {
                // CancellationToken.None means the caller cannot cancel this fetch.
                applicationCertificate = await this.applicationCertificateService.GetApplicationCertificateAsync(CancellationToken.None);
            }
            catch (CertificateException e)
            {
                Log.Warn("Could not get application certificate. {0}", e);
                // The certificate is fetched before credentials are checked, so a certificate
                // failure is reported even when credentials are also missing.
                throw new RemoteAccessCertificateException("Could not get application certificate", e);
            }

            if (!this.tokenCredentialsService.HasCredentials)
            {
                // Missing credentials raise the same exception type as certificate failures, so
                // callers cannot tell the two apart by type.
                throw new RemoteAccessCertificateException("Credentials could not be found");
            }

            var credentials = this.tokenCredentialsService.GetCredentials();

            return new WebServiceCredentials(applicationCertificate, credentials);
        }

        /// <summary>
        /// Gets the device certificate for the specified device.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>Returns the device certificate.</returns>
        public async Task<DeviceCertificate> GetDeviceCertificateAsync(string serialNumber)
        {
            // Null, empty or whitespace serial numbers are rejected before being wrapped in
            // DeviceSerialNumber.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            DeviceCertificate deviceCertificate;
            try
            {
                deviceCertificate = await this.deviceCertificateService.GetDeviceCertificateAsync(new DeviceSerialNumber(serialNumber), CancellationToken.None);
            }
            catch (CertificateException)
            {
                // Unlike the application certificate path, the original CertificateException is
                // not attached as the inner exception.
                Log.Warn("Could not get device certificate from internet storage for: {0}", serialNumber);
                throw new RemoteAccessCertificateException("Could not get device certificate from internet storage");
            }
            
            return deviceCertificate;
        }
    }
}

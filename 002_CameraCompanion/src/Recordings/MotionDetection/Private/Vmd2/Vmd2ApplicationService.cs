/*
 * Installs the video motion detection camera application and then writes a default detection area
 * into it. UploadApplicationAsync runs the base upload, and only when that reports Ok does it call
 * SetDefaultConfigurationAsync. That method reads the camera's current application XML and has
 * XmlBuilder rebuild its areas and rules from the static default, which is a four-point include
 * polygon with no exclude area. SetConfigurationInCameraAsync writes the result back, retrying
 * once with a different user name when the camera answers InvalidPassword. A failed write result
 * is logged and reported as CameraApplicationStatus.Error rather than thrown.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Vapix;
    using Telvonex.Vapix.Applications;

    using Sites.Access.Password;

    using global::Common.FileSystem;

    using MotionDetection.Vmd2;


    /// <inheritdoc />
    internal class Vmd2ApplicationService : CameraApplicationService, IVmd2ApplicationService
    {
        /// <summary>
        ///     The application client.
        /// </summary>
        private readonly IApplicationClient applicationClient;

        /// <summary>
        ///     The xml builder.
        /// </summary>
        private readonly XmlBuilder xmlBuilder;

        /// <summary>
        ///     The default VMD2 camera configuration.
        /// </summary>
        private static readonly IEnumerable<PointF> DefaultIncludeArea = new[]
                                                                             {
                                                                                 new PointF(0.98f, 0.97f),
                                                                                 new PointF(0.98f, -0.97f),
                                                                                 new PointF(-0.98f, -0.97f),
                                                                                 new PointF(-0.98f, 0.97f)
                                                                             };

        /// <summary>
        ///     The default VMD2 configuration.
        /// </summary>
        private static readonly Vmd2Configuration DefaultVmd2Configuration =
            new Vmd2Configuration(DefaultIncludeArea, Enumerable.Empty<PointF>());

        /// <summary>
        ///     Initializes a new instance of the <see cref="Vmd2ApplicationService" /> class.
        /// </summary>
        /// <param name="applicationClient">The application client.</param>
        /// <param name="assemblyResourceLoader">The embedded resource loader.</param>
        /// <param name="xmlBuilder">The xml builder.</param>
        public Vmd2ApplicationService(
            IApplicationClient applicationClient, 
            IAssemblyResourceLoader assemblyResourceLoader, 
            XmlBuilder xmlBuilder)
            : base(applicationClient, assemblyResourceLoader)
        {
            // The same client is handed to the base class and also kept here for reading and
            // writing the application configuration.
            this.xmlBuilder = xmlBuilder;
            this.applicationClient = applicationClient;
        }

        /// <inheritdoc />
        protected override string ApplicationName => "VideoMotionDetection";

        /// <inheritdoc />
        protected override string FileName
        {
            // Returned by this override to the base class as the package file name.
            get
            {
                return "TELVONEX_Video_Motion_Detection_2_2-0.eap";
            }
        }

        /// <inheritdoc />
        protected override async Task<CameraApplicationStatus> UploadApplicationAsync(
            VapixDevice device, 
            CancellationToken ct)
        {
            // Any status other than Ok is returned unchanged, so no configuration is attempted for
            // an install that did not succeed.
            var status = await base.UploadApplicationAsync(device, ct);
            if (status == CameraApplicationStatus.Ok)
            {
                // The upload status is replaced by the configuration outcome, so an installed
                // application whose default setup failed reports Error overall.
                status = await this.SetDefaultConfigurationAsync(device, ct);
            }

            return status;
        }

        /// <summary>
        ///     Sets the default configuration.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The <see cref="CameraApplicationStatus" />.</returns>
        private async Task<CameraApplicationStatus> SetDefaultConfigurationAsync(
            VapixDevice device, 
            CancellationToken cancellationToken)
        {
            Log.Info("Setting default VMD 2 configuration for device {0}", device);
            // Reading the camera's own configuration first keeps every part of the XML that
            // XmlBuilder does not strip; only named objects and rule parameters are rebuilt.
            var configuration = await this.applicationClient.GetApplicationConfigurationAsync(
                                    device, 
                                    this.ApplicationName, 
                                    cancellationToken);
            // DefaultVmd2Configuration has an empty exclude area, so the builder adds only the
            // "Detection Area" polygon and an "Include" parameter on the detection rule.
            configuration = this.xmlBuilder.UpdateConfiguration(configuration, DefaultVmd2Configuration);
            var result = await this.SetConfigurationInCameraAsync(device, configuration, cancellationToken);
            // Only a successful result maps to Ok; the error type and message of any failure go to
            // the warning log below.
            if (result.IsSuccess)
            {
                return CameraApplicationStatus.Ok;
            }

            Log.Warn(
                "Error configuring VMD 2 on camera {0}, error type {1}, error message {2}", 
                device, 
                result.ErrorType, 
                result.ErrorMessage);
            return CameraApplicationStatus.Error;
        }

        /// <summary>
        ///     Sets the configuration in camera.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="newConfig">The new configuration.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>
        ///     The <see cref="ApplicationResult" />.
        /// </returns>
        /// <remarks>
        ///     This will fall back to the root user if setting the config fails a first time.
        /// </remarks>
        private async Task<ApplicationResult> SetConfigurationInCameraAsync(
            VapixDevice device, 
            XDocument newConfig, 
            CancellationToken ct)
        {
            // The first attempt uses the device exactly as given, including its own credentials.
            var result =
                await
                this.applicationClient.SetApplicationConfigurationAsync(
                    device, 
                    this.ApplicationName, 
                    newConfig, 
                    ct);
            // Success and every error other than InvalidPassword are returned as they are; only a
            // password rejection leads to the single retry below.
            if (result.ErrorType != ApplicationErrorType.InvalidPassword)
            {
                return result;
            }

            Log.Warn(
                "Invalid password - trying with root {0}:{1}", 
                device.Address, 
                device.Port);
            // The retry device keeps the address, port and password but swaps the user name for
            // the default one from DefaultCredentials; its security mode is the enum default and
            // its last argument is null instead of being copied from the original device.
            var rootUserDevice = new VapixDevice(
                device.Address, 
                device.Port, 
                new System.Net.NetworkCredential(DefaultCredentials.TelvonexUserName, device.Credentials.Password), 
                default(VapixSecurityMode), 
                null);
            // Whatever the second attempt returns is passed back, so there is at most one retry.
            return
                await
                this.applicationClient.SetApplicationConfigurationAsync(
                    rootUserDevice, 
                    this.ApplicationName, 
                    newConfig, 
                    ct);
        }
    }
}

/*
 * Reads and writes the video motion detection application's configuration on a camera as a
 * Vmd2Configuration. GetConfigurationAsync fetches the application XML and parses its two named
 * areas, turning XML parse errors into VapixProtocolException. UpdateConfigurationAsync fetches
 * the current XML as a template and lets XmlBuilder replace its areas and detection rule
 * parameters. It then writes the result, retrying once on the device's root form when the password
 * is rejected, and throws if the write still fails. The application name constant is the same
 * string that Vmd2ApplicationService uses.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Vapix;
    using Telvonex.Vapix.Applications;

    using Cameras;

    using MotionDetection.Vmd2;


    /// <inheritdoc />
    internal class Vmd2ConfigurationService : IVmd2ConfigurationService
    {
        /// <summary>
        ///     The application name.
        /// </summary>
        private const string ApplicationName = "VideoMotionDetection";

        /// <summary>
        ///     The application client.
        /// </summary>
        private readonly IApplicationClient applicationClient;

        /// <summary>
        ///     The XML builder.
        /// </summary>
        private readonly IXmlBuilder xmlBuilder;

        /// <summary>
        ///     The XML parser.
        /// </summary>
        private readonly IXmlParser xmlParser;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Vmd2ConfigurationService" /> class.
        /// </summary>
        /// <param name="applicationClient">The application client.</param>
        /// <param name="xmlBuilder">The XML builder.</param>
        /// <param name="xmlParser">The XML parser.</param>
        public Vmd2ConfigurationService(IApplicationClient applicationClient, IXmlBuilder xmlBuilder, IXmlParser xmlParser)
        {
            this.applicationClient = applicationClient;
            this.xmlBuilder = xmlBuilder;
            this.xmlParser = xmlParser;
        }
        /// <inheritdoc />
        public async Task<Vmd2Configuration> GetConfigurationAsync(VapixDevice device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Info("Getting VMD 2 application configuration from {0}", device);
            // The raw XML comes straight from the camera; errors raised by the client itself are
            // not caught here.
            var configurationXml = await applicationClient.GetApplicationConfigurationAsync(device, ApplicationName, ct);

            try
            {
                // An area missing from the XML yields an empty point list rather than an error.
                return this.xmlParser.ParseConfiguration(configurationXml);
            }
            catch (XmlException e)
            {
                // The original XmlException is kept as the inner exception, so callers handle a
                // single protocol exception type.
                throw new VapixProtocolException("Unable to parse XML", e);
            }
        }

        /// <inheritdoc />
        public async Task UpdateConfigurationAsync(VapixDevice device, Vmd2Configuration configuration, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(configuration, nameof(configuration));
            Log.Info("Updating VMD 2 application configuration on {0}", device);

            // The current document serves as a template, so any settings that XmlBuilder does not
            // remove survive the update.
            var originalConfig = await this.applicationClient.GetApplicationConfigurationAsync(device, ApplicationName, ct);
            // An empty include or exclude area in the configuration means that area's object and
            // rule parameter are simply absent from the new document.
            var newConfiguration = this.xmlBuilder.UpdateConfiguration(originalConfig, configuration);

            var result = await this.UpdateConfigurationAsync(device, newConfiguration, ct);
            if (!result.IsSuccess)
            {
                // Any failed result, including a second InvalidPassword after the retry, becomes
                // an exception that carries the error type and message joined without a separator.
                throw new VapixProtocolException("Update error " + result.ErrorType + result.ErrorMessage);
            }
        }

        private async Task<ApplicationResult> UpdateConfigurationAsync(VapixDevice device, XDocument newConfiguration, CancellationToken ct)
        {
            var result = await this.applicationClient.SetApplicationConfigurationAsync(device, ApplicationName, newConfiguration, ct);
            // Only a password rejection triggers the retry; all other results, successful or not,
            // are returned directly.
            if (result.ErrorType != ApplicationErrorType.InvalidPassword)
            {
                return result;
            }

            Log.Warn("Failed with default credentials, retrying with root on {0}", device);
            // The outcome of the retry is returned as is; there is no further attempt.
            return await this.applicationClient.SetApplicationConfigurationAsync(device.ToRootDevice(), ApplicationName, newConfiguration, ct);
        }
    }
}

/*
 * Reads and writes the VMD3 application configuration on a camera through the application client.
 * A read either returns the raw XML text for a device or parses it into a Vmd3Configuration for
 * one video source; an XML parse error is rethrown as VapixProtocolException. An update fetches
 * the current XML, has the builder apply the new settings for the chosen source, and sends the
 * result, retrying once as root when the camera rejects a non-administrator user.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Applications;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class Vmd3ConfigurationService : IVmd3ConfigurationService
    {
        private const int DefaultVideoSourceIndex = 0;
        private const string ApplicationName = "VMD3";
        private readonly IXmlBuilder xmlBuilder;
        private readonly IXmlParser xmlParser;
        private readonly IApplicationClient applicationClient;

        public Vmd3ConfigurationService(IApplicationClient applicationClient, IXmlBuilder xmlBuilder, IXmlParser xmlParser)
        {
            this.applicationClient = applicationClient;
            this.xmlBuilder = xmlBuilder;
            this.xmlParser = xmlParser;
        }

        /// <summary>
        /// Returns the whole configuration document as text, without parsing it or choosing a video
        /// source.
        /// </summary>
        public async Task<string> GetConfigurationAsync(VapixDevice device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info("Getting VMD 3 application configuration from {0}", device);
            XDocument getConfigurationResult = await applicationClient.GetApplicationConfigurationAsync(device, ApplicationName, ct);
            return getConfigurationResult.ToString();
        }

        public async Task<Vmd3Configuration> GetConfigurationAsync(VapixCamera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            Log.Info("Getting VMD 3 application configuration from {0}", camera);
            XDocument getConfigurationResult = await applicationClient.GetApplicationConfigurationAsync(camera, ApplicationName, ct);
            try
            {
                return xmlParser.ParseConfiguration(getConfigurationResult, GetVideoSourceIndex(camera));
            }
            catch (XmlException ex)
            {
                throw new VapixProtocolException("Unable to parse XML", ex);
            }
        }

        public async Task UpdateConfigurationAsync(VapixCamera camera, Vmd3Configuration configuration, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(configuration);

            Log.Info("Updating VMD 3 application configuration on {0}", camera);
            // Each update starts from the camera's current document, which is passed to the
            // builder together with the new settings and the source index.
            var currentConfiguration = await applicationClient.GetApplicationConfigurationAsync(camera, ApplicationName, ct);
            var newConfiguration = xmlBuilder.UpdateConfiguration(currentConfiguration, configuration, GetVideoSourceIndex(camera));

            var result = await UpdateConfigurationAsync(camera, newConfiguration, ct);
            if (!result.IsSuccess)
            {
                // Any failure left after the root retry becomes a VapixProtocolException with no
                // inner exception; the error type and message are joined without a separator.
                string message = "Update error " + result.ErrorType + result.ErrorMessage;
                throw new VapixProtocolException(message, null);
            }
        }

        /// <summary>
        /// Only cameras flagged as multiple port but not multiple view use their own
        /// VideoSourceIndex; all others, multiple-view cameras included, address source 0.
        /// </summary>
        private static int GetVideoSourceIndex(VapixCamera camera)
        {
            return camera.IsMultiplePortButNotMultipleView ? camera.VideoSourceIndex : DefaultVideoSourceIndex;
        }

        private async Task<ApplicationResult> UpdateConfigurationAsync(VapixDevice device, XDocument newConfiguration, CancellationToken ct)
        {
            var result = await applicationClient.SetApplicationConfigurationAsync(device, ApplicationName, newConfiguration, ct);
            // Only a NotAdministratorUser error triggers the second attempt with ToRootDevice;
            // success and every other error are returned from the first call.
            if (result.ErrorType != ApplicationErrorType.NotAdministratorUser)
            {
                return result;
            }

            Log.Warn("Failed with default credentials, retrying with root on {0}", device);
            return await applicationClient.SetApplicationConfigurationAsync(device.ToRootDevice(), ApplicationName, newConfiguration, ct);
        }
    }
}

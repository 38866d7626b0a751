/*
 * Switches VMD3 on for every video source of a device that supports multiple rule-engine
 * configurations. It reads the source count and the multi-configuration property in one parameter
 * request. For supporting devices it asks the builder to enable a configuration per source in the
 * current application XML. The camera is written only when that changes the document, and a write
 * failure left after the root retry is reported as Error.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Applications;
using Telvonex.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal class Vmd3Enabler : IVmd3Enabler
    {
        private const int DefaultVideoSourceCount = 1;
        private const string Yes = "yes";
        private const string ApplicationName = "VMD3";
        private readonly IApplicationClient applicationClient;
        private readonly IXmlBuilder xmlBuilder;
        private readonly IDeviceParamClient paramClient;
        private static readonly List<string> Parameters = new List<string>
        {
            Telvonex.Vapix.Parameters.ImageSource.NbrOfSources,
            Telvonex.Vapix.Parameters.Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration,
        };

        public Vmd3Enabler(IApplicationClient applicationClient, IXmlBuilder xmlBuilder, IDeviceParamClient paramClient)
        {
            this.applicationClient = applicationClient;
            this.xmlBuilder = xmlBuilder;
            this.paramClient = paramClient;
        }

        public async Task<CameraApplicationStatus> EnableVmd3OnAllSourcesAsync(VapixDevice device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var parameters = await paramClient.GetParametersAsync(device, Parameters, ct);
            // Devices whose property is not exactly "yes" are left untouched and reported as Ok.
            if (SupportsMultiConfiguration(parameters))
            {
                int videoSourceCount = ParseVideoSourceCount(parameters);
                Log.Info("Enabling VMD 3 on all {0} video sources", videoSourceCount);

                XDocument currentConfiguration = await applicationClient.GetApplicationConfigurationAsync(device, ApplicationName, ct);
                // The snapshot is compared with the builder's result, so a change is still
                // detected if the builder edits the given document and returns that same object.
                var oldConfiguration = new XDocument(currentConfiguration);
                var newConfiguration = xmlBuilder.EnableConfigurationsForAllSources(currentConfiguration, videoSourceCount);

                // When the builder output equals the snapshot, no write is made and the result is
                // Ok.
                if (!XNode.DeepEquals(oldConfiguration, newConfiguration))
                {
                    var result = await UpdateConfigurationAsync(device, newConfiguration, ct);
                    if (!result.IsSuccess)
                    {
                        return CameraApplicationStatus.Error;
                    }
                }
            }

            return CameraApplicationStatus.Ok;
        }

        private static bool SupportsMultiConfiguration(NameValueCollection parameters)
        {
            string multiConfigurationParam = Telvonex.Vapix.Parameters.Properties.EmbeddedDevelopment.RuleEngine.MultiConfiguration;
            // The comparison is case-sensitive, so "Yes" and a missing parameter (null) both count
            // as unsupported.
            return parameters[multiConfigurationParam] == Yes;
        }

        private static int ParseVideoSourceCount(NameValueCollection parameters)
        {
            int result;
            // A missing or non-numeric NbrOfSources falls back to one source: "4" yields 4, null
            // yields 1. Zero or negative values parse and are passed on unchanged.
            if (!int.TryParse(parameters[Telvonex.Vapix.Parameters.ImageSource.NbrOfSources], out result))
            {
                return DefaultVideoSourceCount;
            }
            return result;
        }

        private async Task<ApplicationResult> UpdateConfigurationAsync(VapixDevice device, XDocument newConfiguration, CancellationToken ct)
        {
            var result = await applicationClient.SetApplicationConfigurationAsync(device, ApplicationName, newConfiguration, ct);
            // Only NotAdministratorUser retries with ToRootDevice; all other results, success
            // included, come straight from the first call.
            if (result.ErrorType != ApplicationErrorType.NotAdministratorUser)
            {
                return result;
            }

            Log.Warn("Failed with default credentials, retrying with root on {0}", device);
            return await applicationClient.SetApplicationConfigurationAsync(device.ToRootDevice(), ApplicationName, newConfiguration, ct);
        }
    }
}

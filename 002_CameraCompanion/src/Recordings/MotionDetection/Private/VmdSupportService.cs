/*
 * Decides whether a camera can use VMD 2 or VMD 3 by comparing its version with configured
 * minimums and checking its port, view and multi-configuration flags. The public checks take
 * values the caller already has. The async VMD 3 check fetches the product type, version and
 * multi-configuration parameters itself and hands them to a private overload that applies the same
 * rule. VMD 2 needs only the version and a single-port or multi-view device.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix.Parameters;
using static Telvonex.Vapix.Parameters.Properties.EmbeddedDevelopment;
using static Telvonex.Vapix.Parameters.Properties.EmbeddedDevelopment.RuleEngine;
using Telvonex.Vapix;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal class VmdSupportService : IVmdSupportService
    {
        private static readonly IList<string> VapixParameters = new List<string>
        {
            Brand.ProdType,
            Version,
            MultiConfiguration
        };

        /// <summary>
        /// Compared with == against raw parameter strings, so matches are exact and case-sensitive.
        /// </summary>
        private const string Yes = "yes";
        private const string NetworkVideoEncoder = "Network Video Encoder";

        private readonly IMinAcapVmd2Setting minAcapVmd2Setting;
        private readonly IMinAcapVmd3Setting minAcapVmd3Setting;
        private readonly IDeviceParamClient paramClient;

        public VmdSupportService(IMinAcapVmd2Setting minAcapVmd2Setting,
            IMinAcapVmd3Setting minAcapVmd3Setting,
            IDeviceParamClient paramClient)
        {
            this.minAcapVmd2Setting = minAcapVmd2Setting;
            this.minAcapVmd3Setting = minAcapVmd3Setting;
            this.paramClient = paramClient;
        }

        /// <summary>
        /// Fetches only the three parameters the VMD 3 rule needs, then defers to the private
        /// overload, which treats an unparseable version as unsupported instead of failing.
        /// </summary>
        public async Task<bool> IsVmd3SupportedAsync(VapixCamera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var parameters =
                await paramClient.GetParametersAsync(camera, VapixParameters, ct);

            return IsVmd3Supported(parameters, camera.IsMultiplePortButNotMultipleView);
        }

        /// <summary>
        /// Check if the devices supports VMD2.
        /// </summary>
        public bool IsVmd2Supported(System.Version embeddedDevelopmentVersion, bool isMultiplePortButNotMultipleView)
        {
            Parameter.RequiresNotNull(embeddedDevelopmentVersion, nameof(embeddedDevelopmentVersion));

            // Example: a device at or above the minimum version that has multiple ports but not
            // multiple views still returns false.
            return embeddedDevelopmentVersion >= minAcapVmd2Setting.MinVersion && !isMultiplePortButNotMultipleView;
        }

        /// <summary>
        /// Check if the devices supports VMD3.
        /// </summary>
        public bool IsVmd3Supported(System.Version embeddedDevelopmentVersion, bool isMultiplePortButNotMultipleView,
            bool supportsMultipleConfiguration, string productType)
        {
            Parameter.RequiresNotNull(embeddedDevelopmentVersion, nameof(embeddedDevelopmentVersion));
            // Below the minimum version, the port and configuration flags are not consulted.
            if (embeddedDevelopmentVersion < minAcapVmd3Setting.MinVersion)
            {
                return false;
            }

            // && binds tighter than ||. A single-port or multi-view device qualifies outright;
            // otherwise it needs multi-configuration and a product type other than Network Video
            // Encoder. Example: a multi-port Network Video Encoder with multi-configuration set to
            // yes returns false.
            return !isMultiplePortButNotMultipleView
                   || supportsMultipleConfiguration && productType != NetworkVideoEncoder;
        }

        private bool IsVmd3Supported(NameValueCollection parameters,
            bool isMultiplePortButNotMultipleView)
        {
            var productType = parameters[Brand.ProdType];
            var isVmdVersionGreaterOrEqualThanMinVersion =
                System.Version.TryParse(parameters[Version], out var embeddedDevelopmentVersion);
            var isMultiConfigurationSupported = parameters[MultiConfiguration] == Yes;


            // Short-circuiting keeps the version comparison from running after a failed parse, so
            // a missing or malformed version returns false.
            if (!isVmdVersionGreaterOrEqualThanMinVersion ||
                embeddedDevelopmentVersion < minAcapVmd3Setting.MinVersion)
            {
                return false;
            }

            return !isMultiplePortButNotMultipleView ||
                   isMultiConfigurationSupported && productType != NetworkVideoEncoder;
        }
    }
}

/*
 * Picks the motion recording type for a camera from one batch of device parameters. It tries VMD
 * 3, then VMD 2, then PIR motion, and falls back to video motion. The two VMD checks are handed to
 * the injected support service and run only when the version parameter parses. Each choice is
 * logged before it is returned.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix.Parameters;
using static Telvonex.Vapix.Parameters.PIRSensor;
using static Telvonex.Vapix.Parameters.Properties.EmbeddedDevelopment;
using static Telvonex.Vapix.Parameters.Properties.EmbeddedDevelopment.RuleEngine;
using CameraCompanion.Cameras;
using Telvonex.Vapix;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Recordings.ActionRules;
using System.Collections.Generic;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal class SupportedMotionRecordingTypeService : ISupportedMotionRecordingTypeService
    {
        /// <summary>
        /// Names of the device parameters fetched in one call; each is read back by the same name
        /// from the result below.
        /// </summary>
        private static readonly IEnumerable<string> RecordingTypeParameters = new List<string>
        {
            Brand.ProdType, Version, Sensitivity, MultiConfiguration
        };

        private const string Yes = "yes";
        private readonly IVmdSupportService vmdSupportService;
        private readonly IDeviceParamClient paramClient;

        public SupportedMotionRecordingTypeService(IVmdSupportService vmdSupportService,
            IDeviceParamClient paramClient)
        {
            this.vmdSupportService = vmdSupportService;
            this.paramClient = paramClient;
        }

        public async Task<RecordingType> GetSupportedMotionRecordingTypeAsync(VapixCamera device)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var parameters = await paramClient.GetParametersAsync(device, RecordingTypeParameters.ToList(), CancellationToken.None);

            // System.Version is spelled out because Version here names the imported parameter.
            // TryParse fails on a missing or malformed value, and that skips both VMD checks.
            var isVmdSupported = System.Version.TryParse(parameters[Version], out var version);
            // String == is ordinal and case-sensitive, so only the exact value yes counts.
            var isMultiConfigurationSupported = parameters[MultiConfiguration] == Yes;

            if (isVmdSupported)
            {
                // VMD 3 is tested before VMD 2, so a device that passes both checks gets VMD 3.
                if (vmdSupportService.IsVmd3Supported(version,
                    device.IsMultiplePortButNotMultipleView,
                    isMultiConfigurationSupported,
                    parameters[Brand.ProdType]))
                {
                    Log.Info("Choosing VMD 3 recording type");
                    return RecordingType.Vmd3;
                }

                if (vmdSupportService.IsVmd2Supported(version, device.IsMultiplePortButNotMultipleView))
                {
                    Log.Info("Choosing VMD 2 recording type");
                    return RecordingType.Vmd2;
                }
            }

            // Any integer sensitivity value selects PIR motion; a missing or non-numeric value
            // falls through to video motion.
            if (int.TryParse(parameters[Sensitivity], out _))
            {
                Log.Info("Choosing PIR-motion recording type");
                return RecordingType.PirMotion;
            }

            Log.Info("Choosing Video Motion recording type");
            return RecordingType.VideoMotion;
        }
    }
}

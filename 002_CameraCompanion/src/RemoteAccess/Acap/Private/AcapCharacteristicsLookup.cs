using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.RemoteAccess.Acap.Private.Characteristics;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    /// <summary>
    /// Tells from a camera's architecture and embedded development version whether the program bundles a Remote Access
    /// ACAP for it, and which. Failing requests to the camera end in the Vapix exceptions.
    /// </summary>
    internal class AcapCharacteristicsLookup : IAcapCharacteristicsLookup
    {
        /// <summary>The architectures that a Remote Access ACAP package is embedded for.</summary>
        private static readonly string[] BundledArchitectures = { "armv7hf", "aarch64" };

        private readonly IDeviceParamClient paramClient;

        public AcapCharacteristicsLookup(IDeviceParamClient paramClient)
        {
            this.paramClient = paramClient;
        }

        public async Task<AcapCharacteristics> GetAcapCharacteristicsAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var parameters = await paramClient.GetParametersAsync(camera.ToVapixDevice(),
                new[] { Telvonex.Vapix.Parameters.Properties.System.Architecture, Telvonex.Vapix.Parameters.Properties.EmbeddedDevelopment.Version }, ct);

            var architecture = parameters[Telvonex.Vapix.Parameters.Properties.System.Architecture];
            if (!BundledArchitectures.Contains(architecture, StringComparer.OrdinalIgnoreCase))
            {
                Log.Info("No Remote Access ACAP for the architecture '{0}' of {1}", architecture, camera);
                return new UnknownArchitectureCharacteristics();
            }

            double embeddedDevelopmentVersion;
            if (!double.TryParse(parameters[Telvonex.Vapix.Parameters.Properties.EmbeddedDevelopment.Version], NumberStyles.Float,
                    CultureInfo.InvariantCulture, out embeddedDevelopmentVersion) || embeddedDevelopmentVersion < 0)
            {
                embeddedDevelopmentVersion = 0;
            }

            return new BundledAcapCharacteristics(architecture.ToLowerInvariant(), embeddedDevelopmentVersion);
        }
    }
}

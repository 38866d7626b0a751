/*
 * Asks a camera over HTTP for one remote access parameter and reports whether its one-time setup
 * is done. IsAcapConfiguredAsync returns true only when that value is exactly "1". A missing
 * value, any other value, or a failure of the caught exception type all give false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Parameters;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class AcapConfigurationCheckService : IAcapConfigurationCheckService
    {
        private readonly IDeviceParamClient paramClient;

        public AcapConfigurationCheckService(IDeviceParamClient paramClient)
        {
            this.paramClient = paramClient;
        }

        public async Task<bool> IsAcapConfiguredAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            // The device handle is built from the camera's own address, port and credentials, and
            // uses plain HTTP mode.
            var vapix = new VapixDevice(camera.Address, camera.Port,
                camera.Credentials, VapixSecurityMode.Http);

            string[] acapConfigured = {Telvonex.Vapix.Parameters.RemoteAccess.OneTimeSetup};
            try
            {
                var parameters = await paramClient.GetParametersAsync(vapix, acapConfigured, ct);
                var oneTimeSetup = parameters[Telvonex.Vapix.Parameters.RemoteAccess.OneTimeSetup];
                // A null value is taken to mean the application is not installed on the camera.
                if (oneTimeSetup == null)
                {
                    Log.Info("Remote Access ACAP is not installed on {0}.", camera);
                    return false;
                }

                // string.Equals is an ordinal, exact comparison, so values such as " 1" or "true"
                // count as not configured.
                if (oneTimeSetup.Equals("1"))
                {
                    Log.Info("Remote Access ACAP is succesfully configured on {0}.", camera);
                    return true;
                }
                Log.Warn("Remote Access ACAP is not configured on {0}.", camera);
                return false;
            }
            catch (VapixException error)
            {
                Log.Warn("Failed to recieve whether remote access is configured from: {0}. {1}", camera, error);
                return false;
            }
        }
    }
}

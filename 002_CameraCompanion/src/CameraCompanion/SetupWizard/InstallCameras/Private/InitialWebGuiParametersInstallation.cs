using System.Collections.Specialized;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using Telvonex.Dewarp;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// The install has set the camera's password, date and time: its web interface need not open with its initial setup. A
    /// fisheye camera's initial setup asks how it is mounted: the tilt orientation chosen in the setup wizard is set instead.
    /// </summary>
    internal class InitialWebGuiParametersInstallation : IInitialWebGuiParametersInstallation
    {
        private readonly IDeviceParamClient paramClient;

        public InitialWebGuiParametersInstallation(IDeviceParamClient paramClient)
        {
            this.paramClient = paramClient;
        }

        public async Task SetParametersAsync(InstallCamera installCamera)
        {
            Parameter.RequiresNotNull(installCamera, nameof(installCamera));
            var device = installCamera.ToVapixDevice();
            try
            {
                await SetTiltOrientationAsync(device, installCamera);
                var current = await paramClient.GetParametersAsync(device, new[] { Layout.InitialSetup });
                if (current[Layout.InitialSetup] == null || current[Layout.InitialSetup] == "no")
                {
                    return;
                }

                Log.Info("Turn off the web interface's initial setup on camera {0}", installCamera);
                await paramClient.SetParametersAsync(device, new NameValueCollection { { Layout.InitialSetup, "no" } });
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to set the web interface parameters on camera {0}: {1}", installCamera, e.Message);
                throw new CameraInstallException("Failed to set the web interface parameters.", e);
            }
        }

        private async Task SetTiltOrientationAsync(VapixDevice device, InstallCamera installCamera)
        {
            var value = TiltOrientationValue(installCamera.TiltOrientation);
            if (value == null)
            {
                return;
            }

            Log.Info("Set the tilt orientation {0} on camera {1}", installCamera.TiltOrientation, installCamera);
            await paramClient.SetParametersAsync(device, new NameValueCollection { { ImageSource.I(0).CameraTiltOrientation, value } });
        }

        /// <summary>The camera's tilt angle for the orientation (as the parameters cache reads it back); null: none to set.</summary>
        private static string TiltOrientationValue(TiltOrientation tiltOrientation)
        {
            switch (tiltOrientation)
            {
                case TiltOrientation.Ceiling:
                    return "-90";
                case TiltOrientation.Wall:
                    return "0";
                case TiltOrientation.Desk:
                    return "90";
                default:
                    return null;
            }
        }
    }
}

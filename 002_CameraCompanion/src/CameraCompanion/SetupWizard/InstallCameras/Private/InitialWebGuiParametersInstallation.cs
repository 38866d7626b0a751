using System.Collections.Specialized;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// The install has set the camera's password, date and time: its web interface need not open with its initial setup.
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
    }
}

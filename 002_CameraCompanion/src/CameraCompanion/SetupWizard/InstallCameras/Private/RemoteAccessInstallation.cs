using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.RemoteAccess;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Acap;
using CameraCompanion.SignIn.OAuth;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// When the user is signed in with the maker's account, installs the remote-access camera application (ACAP) afresh on
    /// the camera and sets it up for the site's password. Without sign-in the camera is left as it is. Remote access is no
    /// condition of the install: a camera where it fails is still installed.
    /// </summary>
    internal class RemoteAccessInstallation : IRemoteAccessInstallation
    {
        private readonly IAcapInstallService acapInstallService;
        private readonly ITokenCredentialsService tokenCredentialsService;

        public RemoteAccessInstallation(IAcapInstallService acapInstallService, ITokenCredentialsService tokenCredentialsService)
        {
            this.acapInstallService = acapInstallService;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task InstallRemoteAccessAsync(InstallCamera device, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            if (!tokenCredentialsService.HasCredentials)
            {
                Log.Info("Not signed in, remote access not installed on camera {0}", device);
                return;
            }

            try
            {
                var result = await acapInstallService.ReinstallAcapAsync(device.ToCamera(), password, ct);
                Log.Info("Remote access on camera {0}: {1}", device, result);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to install remote access on camera {0}: {1}", device, e.Message);
            }
            catch (RemoteAccessException e)
            {
                Log.Warn("Failed to set up remote access on camera {0}: {1}", device, e.Message);
            }
        }
    }
}

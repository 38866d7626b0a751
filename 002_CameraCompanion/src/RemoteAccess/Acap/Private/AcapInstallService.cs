/*
 * Installs, configures and reinstalls the Remote Access ACAP on a camera by combining injected
 * services, and returns a RemoteAccessInstallationResult. The full flow checks sign-in and looks
 * up the camera's characteristics. It stops early if the camera is unsupported or already
 * configured, and otherwise uploads, starts and configures. The install-only path uploads and then
 * either polls remote connectivity or maps the local start status. Reinstalling removes any
 * present copy before rerunning the full flow. A device error during the characteristics lookup
 * becomes an unknown-architecture result instead of an exception.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess.Acap.Private.Characteristics;
using CameraCompanion.SignIn.OAuth;
using Password = CameraCompanion.Sites.Access.Password;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal class AcapInstallService : IAcapInstallService
    {
        private readonly IAcapConfigurationCheckService acapConfigurationCheckService;
        private readonly IAcapUploadRemoveService acapUploadRemoveService;
        private readonly IAcapConfigurationService acapConfigurationService;
        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;
        private readonly IOnetimeSetupStatusService onetimeSetupStatusService;
        private readonly IAcapConnectionService acapConnectionService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IAcapStatusService acapStatusService;

        public AcapInstallService(IAcapConfigurationCheckService acapConfigurationCheckService,
                                   IAcapUploadRemoveService acapUploadRemoveService,
                                   IAcapConfigurationService acapConfigurationService, 
                                   IAcapCharacteristicsLookup acapCharacteristicsLookup,
                                   IOnetimeSetupStatusService onetimeSetupStatusService,
                                   IAcapConnectionService acapConnectionService,
                                   IRemoteAccessInformationService remoteAccessInformationService,
                                   ITokenCredentialsService tokenCredentialsService,
                                   IAcapStatusService acapStatusService)
        {
            this.acapConfigurationCheckService = acapConfigurationCheckService;
            this.acapUploadRemoveService = acapUploadRemoveService;
            this.acapConfigurationService = acapConfigurationService;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.onetimeSetupStatusService = onetimeSetupStatusService;
            this.acapConnectionService = acapConnectionService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.acapStatusService = acapStatusService;
        }

        /// <summary>
        /// Runs inside a logging context, and each early return reports why nothing was installed.
        /// The status from the upload step is not checked, so the final result is whatever
        /// ConfigureAcapAsync reports.
        /// </summary>
        public Task<RemoteAccessInstallationResult> InstallConfigureAcapAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            return Log.Context(async () =>
            {
                Log.Info("Start configuring remote access");

                // Without stored token credentials the flow ends as Failed before any call to the
                // camera.
                if (!tokenCredentialsService.HasCredentials)
                {
                    Log.Info("Not signed in to SolmeBex, Remote Access ACAP will not be installed, {0}", camera);
                    return RemoteAccessInstallationResult.Failed;
                }

                AcapCharacteristics characteristics = await GetAcapCharacteristicsAsync(camera, ct);

                // After a lookup error this checks UnknownArchitectureCharacteristics, so its
                // SupportsRemoteAccessAcap value decides the path.
                if (!characteristics.SupportsRemoteAccessAcap)
                {
                    return RemoteAccessInstallationResult.NotSupported;
                }

                // Install if not installed
                bool isAcapConfigured = await IsAcapConfiguredAsync(camera, ct);

                // An already configured camera is left as it is, with no upload and no setup.
                if (isAcapConfigured)
                {
                    return RemoteAccessInstallationResult.AlreadyInstalled;
                }

                await UploadAndStartAcapAsync(camera, characteristics, ct);

                // Configure if installed
                var installResult = await ConfigureAcapAsync(camera, ct);
                return installResult;
            });
        }

        /// <summary>
        /// Installs without configuring. A remotely reached camera is judged by polling
        /// connectivity afterwards, because the remote upload returns no status. A local camera is
        /// judged by the start status.
        /// </summary>
        public async Task<RemoteAccessInstallationResult> InstallAcapAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            // Check architecture
            AcapCharacteristics acapCharacteristics = await GetAcapCharacteristicsAsync(camera, ct);
            if (!acapCharacteristics.SupportsRemoteAccessAcap)
            {
                return RemoteAccessInstallationResult.NotSupported;
            }

            // Upload
            if (remoteAccessInformationService.IsRemote(camera))
            {
                await UploadAcapRemoteleyAsync(camera, acapCharacteristics, ct);
                // Polls up to six times with five-second pauses, so there is about 25 seconds of
                // waiting, plus the time of each check, before Failed.
                var result = await WaitForRemoteAccessConnectionAsync(camera, ct);
                return result;
            }

            var status = await UploadAndStartAcapAsync(camera, acapCharacteristics, ct);

            // Started and Running both count as success, since an application that is already
            // running meets the goal. Every other status, such as NoContact, InvalidCredentials or
            // Error, gives Failed.
            switch (status)
            {
                case AcapStatus.Started:
                case AcapStatus.Running:
                    Log.Info("Remote Access ACAP was successfully installed locally.");
                    return RemoteAccessInstallationResult.Successfully;
                default:
                    Log.Warn("Failed to upload Remote Access ACAP. {0}", status);
                    return RemoteAccessInstallationResult.Failed;
            }
        }

        /// <summary>
        /// Runs the one-time setup only when the setup status service reports the camera ready.
        /// Otherwise it returns OnetimeSetupNotReady and changes nothing.
        /// </summary>
        public async Task<RemoteAccessInstallationResult> ConfigureAcapAsync(Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var result = await Log.Context(async () =>
            {
                Log.Debug("Cofiguring Remote Access ACAP");
                bool readyForOneTimeSetup = await IsAcapReadyForOneTimeSetupAsync(camera, ct);
                return readyForOneTimeSetup ? await acapConfigurationService.SetupRemoteAccessAsync(camera, ct) :
                    RemoteAccessInstallationResult.OnetimeSetupNotReady;
            });
            return result;
        }

        /// <summary>
        /// Any status other than NotInstalled, error statuses included, triggers a removal attempt.
        /// The reinstall runs only for a non-empty password that differs from the default one.
        /// Otherwise the removal stands and Unknown is returned.
        /// </summary>
        public async Task<RemoteAccessInstallationResult> ReinstallAcapAsync(Camera camera, string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var status = await acapStatusService.GetStatusAsync(camera, ct);

            if (status != AcapStatus.NotInstalled)
            {
                VapixDevice device = camera.ToVapixDevice();
                await acapUploadRemoveService.RemoveAsync(device, ct);
            }

            if (password != Password.DefaultCredentials.DefaultTelvonexPassword && !string.IsNullOrEmpty(password))
            {
                // Passes CancellationToken.None, so once the removal is done the reinstall cannot
                // be cancelled through ct.
                var result = await InstallConfigureAcapAsync(camera, CancellationToken.None);
                return result;
            }

            return RemoteAccessInstallationResult.Unknown;
        }

        private async Task<RemoteAccessInstallationResult> WaitForRemoteAccessConnectionAsync(Camera camera, CancellationToken ct)
        {
            var connected = await acapConnectionService.TestConnectivityAsync(camera, ct, maxConnectionAttempts: 6);
            if (connected)
            {
                Log.Info("Remote Access ACAP was successfully installed remotely on camera {0}", camera);
                return RemoteAccessInstallationResult.Successfully;
            }

            Log.Warn("Failed to connect to Remote Access ACAP after remote installation on camera {0}", camera);
            return RemoteAccessInstallationResult.Failed;
        }

        private Task<bool> IsAcapReadyForOneTimeSetupAsync(Camera camera, CancellationToken ct)
        {
            return onetimeSetupStatusService.IsAcapReadyForOneTimeSetupAsync(camera, ct);
        }

        private async Task UploadAcapRemoteleyAsync(Camera camera, AcapCharacteristics acapCharacteristics, CancellationToken ct)
        {
            var vapixDevice = new VapixDevice(camera.Address, camera.Port, camera.Credentials);
            await acapUploadRemoveService.UploadRemotelyAsync(vapixDevice, acapCharacteristics, ct);
        }

        private async Task<AcapStatus> UploadAndStartAcapAsync(Camera camera, AcapCharacteristics characteristics, CancellationToken ct)
        {
            var vapixDevice = new VapixDevice(camera.Address, camera.Port, camera.Credentials);
            return await acapUploadRemoveService.UploadStartAsync(vapixDevice, characteristics, ct);
        }

        /// <summary>
        /// Logs a VapixException and returns UnknownArchitectureCharacteristics, so callers branch
        /// on SupportsRemoteAccessAcap instead of catching. Exceptions of other types still
        /// propagate.
        /// </summary>
        private async Task<AcapCharacteristics> GetAcapCharacteristicsAsync(Camera camera, CancellationToken ct)
        {
            try
            {
                return await acapCharacteristicsLookup.GetAcapCharacteristicsAsync(camera, ct);
            }
            catch (VapixException e)
            {
                Log.Error("Error getting parameters for the acap characteristics {0}. {1}", camera, e);
                return new UnknownArchitectureCharacteristics();
            }
        }

        private async Task<bool> IsAcapConfiguredAsync(Camera camera, CancellationToken ct)
        {
            return await acapConfigurationCheckService.IsAcapConfiguredAsync(camera, ct);
        }
    }
}

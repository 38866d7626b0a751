/*
 * Logs in to the current site with a password. For an internet site, the site is synchronised
 * first, and the login stops if syncing fails, is cancelled, or removes the site. The password is
 * then tried against every camera in the stored camera list. On success, the password, the user
 * access level and the connection info of the cameras that answered are stored, and the camera
 * service is marked as logged in. Any other result is returned without changing stored state.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.LogIn;
using CameraCompanion.LogIn.Private;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.InternetSites;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.Web;

namespace CameraCompanion.Sites.LogIn.Private
{
    /// <summary>
    /// Logs in to the current site with its password: an internet site is synchronised first; then the password is
    /// tried on each camera of the site (the log in attempt service tries each camera at its stored address, through
    /// remote access and where discovery finds it). When a camera accepts it, the password, the user level it gives and
    /// the addresses that answered are kept, and the site's cameras are opened with them.
    /// </summary>
    internal class LogInService : ILogInService
    {
        private readonly ILogInAttemptService logInAttemptService;
        private readonly ISiteService siteService;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly IPasswordService passwordService;
        private readonly ICurrentUserService currentUserService;
        private readonly IConnectionInfoService connectionInfoService;
        private readonly ICameraService cameraService;
        /// <summary>
        /// Lazy, so the internet sync service is created only when an internet site is logged in
        /// to.
        /// </summary>
        private readonly Lazy<IInternetSiteSyncService> internetSiteSyncService;

        public LogInService(
            ILogInAttemptService logInAttemptService,
            ISiteService siteService,
            ICameraListSettingService cameraListSettingService,
            IPasswordService passwordService,
            ICurrentUserService currentUserService,
            IConnectionInfoService connectionInfoService,
            ICameraService cameraService,
            Lazy<IInternetSiteSyncService> internetSiteSyncService)
        {
            this.logInAttemptService = logInAttemptService;
            this.siteService = siteService;
            this.cameraListSettingService = cameraListSettingService;
            this.passwordService = passwordService;
            this.currentUserService = currentUserService;
            this.connectionInfoService = connectionInfoService;
            this.cameraService = cameraService;
            this.internetSiteSyncService = internetSiteSyncService;
        }

        public async Task<LogInResult> LogInAsync(string password, bool savePassword, CancellationToken ct)
        {
            var site = siteService.CurrentSite;
            Log.Info("Logging in to site {0}", site == null ? string.Empty : site.Name);

            // A null current site is not synchronised and goes on to the attempt with the stored
            // camera list.
            if (site != null && site.InternetId != null)
            {
                var syncResult = await SynchronizeInternetSiteAsync(site, ct).ConfigureAwait(false);
                if (syncResult != LogInResult.Ok)
                {
                    return syncResult;
                }
            }

            // Each camera's connection info comes from its stored serial number, address and port
            // as an already completed task, so the attempt service starts with known addresses.
            var connections = cameraListSettingService.Cameras
                .Select(camera => new AsyncDeviceConnection(
                    camera.SerialNumber,
                    TaskBuilder.FromResult(new DeviceConnectionInfo(camera.SerialNumber, camera.Address, camera.Port)),
                    true))
                .ToList();

            LogInAttemptResult result;
            // The attempt gets a token source linked to ct. Its receiver can cancel that source
            // without cancelling the caller's token. The source is disposed as soon as the attempt
            // ends.
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                result = await logInAttemptService.TryLogInAsync(password, connections, cts).ConfigureAwait(false);
            }

            if (result.LogInResult == LogInResult.Ok)
            {
                // The password, access level and connection info are stored before IsLoggedIn is
                // set, so anything reacting to the login finds them in place. A failed attempt
                // stores nothing, not even the save-password choice.
                passwordService.SetPassword(password, savePassword);
                currentUserService.SetCurrentUser(result.UserAccessLevel);
                connectionInfoService.UpdateConnectionInfo(result.DeviceConnectionInfos);
                cameraService.IsLoggedIn = true;
                // For example, "Logged in as Operator to 3 of 5 cameras" when three of five listed
                // cameras answered.
                Log.Info("Logged in as {0} to {1} of {2} cameras", result.UserAccessLevel, result.DeviceConnectionInfos.Count(), connections.Count);
            }

            return result.LogInResult;
        }

        private async Task<LogInResult> SynchronizeInternetSiteAsync(Site site, CancellationToken ct)
        {
            try
            {
                // Cancellation through ct becomes the Canceled result instead of an exception.
                await internetSiteSyncService.Value.SynchronizeCurrentSiteAsync(false, ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return LogInResult.Canceled;
            }
            catch (TelvonexWebException ex)
            {
                // Only web errors become SiteSyncFailed; other exceptions reach the caller.
                Log.Warn("Could not synchronise internet site {0}: {1}", site.Name, ex.Message);
                return LogInResult.SiteSyncFailed;
            }

            // Synchronising can remove the site, in which case there is nothing left to log in to.
            if (siteService.Sites.All(s => s.Id != site.Id))
            {
                return LogInResult.SiteRemoved;
            }

            return LogInResult.Ok;
        }
    }
}

/*
 * Performs logout. It raises LoggingOut for subscribers, then clears cached certificates, the
 * in-memory password, the current user level, the camera login flag and cached resolutions. It
 * then records the site, if any, that the app is switching to. It also notes that a logout has
 * happened, which callers can read later.
 */
using System;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using CameraCompanion.Sites;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.RemoteAccess.Certificates;

namespace CameraCompanion.LogIn.Private
{
    [SingleInstance]
    class LogOutService : ILogOutService
    {
        private readonly IPasswordService passwordService;
        private readonly ICameraService cameraService;
        private readonly ICurrentUserService currentUserService;
        private readonly IResolutionsService resolutionsService;
        private readonly ICertificateDataService certificateDataService;

        public LogOutService(
            IPasswordService passwordService,
            ICameraService cameraService,
            ICurrentUserService currentUserService,
            IResolutionsService resolutionsService,
            ICertificateDataService certificateDataService)
        {
            this.passwordService = passwordService;
            this.cameraService = cameraService;
            this.currentUserService = currentUserService;
            this.resolutionsService = resolutionsService;
            this.certificateDataService = certificateDataService;
        }

        public event EventHandler LoggingOut;

        /// <summary>
        /// Set to true on every LogOut and never set back to false in this class.
        /// </summary>
        public bool HasLoggedOutAtLeastOnce { get; private set; }

        /// <summary>
        /// Overwritten on each LogOut call, and set to null when no site is passed.
        /// </summary>
        public Site SwitchingToSite { get; set; }

        public void LogOut(Site switchingToSite = null)
        {
            // The suffix is empty for a plain logout, so the log reads "Logging out". When
            // switching sites it reads "Logging out (Switching Site)".
            string switchingSiteExtraInfo = switchingToSite == null ? string.Empty : " (Switching Site)";
            Log.Info("ControlEvent - Logging out" + switchingSiteExtraInfo);
            // The event fires before any state is cleared, so handlers can still read the
            // logged-in state.
            OnLoggingOut();
            // The certificate cache clear is started but not awaited, so logout continues while it
            // runs; FailOnFaulted is applied to the returned task.
            certificateDataService.ClearCertificateCacheAsync().FailOnFaulted();
            passwordService.ResetInMemoryPassword();
            currentUserService.SetCurrentUser(UserAccessLevel.Unknown);
            cameraService.IsLoggedIn = false;
            HasLoggedOutAtLeastOnce = true;
            resolutionsService.ClearCacheExcept(null);
            SwitchingToSite = switchingToSite;
            Log.Info("Logged out" + switchingSiteExtraInfo);
        }

        private void OnLoggingOut()
        {
            // With no subscribers the event is skipped.
            if (this.LoggingOut != null)
            {
                this.LoggingOut(this, EventArgs.Empty);
            }
        }
    }
}

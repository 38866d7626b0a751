/*
 * Signs the user out by cancelling the internet camera download, clearing the persisted OAuth
 * token, clearing the certificate cache and deleting every site flagged as an internet site. It
 * then invokes ShowSignInPageAction, so that delegate must be assigned before SignOut runs.
 */
using System.Linq;
using Telvonex.Core.DependencyInjection;
using CameraCompanion.RemoteAccess.Certificates;
using CameraCompanion.SignIn.OAuth;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.SignIn.Private
{
    [SingleInstance]
    class SignOutService : ISignOutService
    {
        private readonly ISiteListSettingService siteListSettingService;
        private readonly IInternetCameraDownloadService internetCameraDownloadService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ICertificateDataService certificateDataService;

        public SignOutService(
            ISiteListSettingService siteListSettingService,
            IInternetCameraDownloadService internetCameraDownloadService,
            ITokenCredentialsService tokenCredentialsService,
            ICertificateDataService certificateDataService)
        {
            this.siteListSettingService = siteListSettingService;
            this.internetCameraDownloadService = internetCameraDownloadService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.certificateDataService = certificateDataService;
        }

        /// <summary>
        /// Set by the owner of the sign-in page; SignOut calls it directly, so it must not be null
        /// at that point.
        /// </summary>
        public System.Action ShowSignInPageAction { get; set; }

        public System.Func<bool> IsInWizard { get; set; }

        public void SignOut()
        {
            // The download is cancelled before any sites are removed, so it is stopped before the
            // internet sites are deleted.
            internetCameraDownloadService.Cancel();
            // Only the persisted token is removed; the in-memory runtime credentials are left as
            // they are.
            tokenCredentialsService.RemoveCredentials();

            certificateDataService.ClearCertificateCacheAsync();

            RemoveInternetSites();

            ShowSignInPageAction();
        }

        private void RemoveInternetSites()
        {
            // Locally added sites are kept; only sites with IsInternetSite set are selected. The
            // query stays lazy until RemoveSites enumerates it.
            var siteToRemove = siteListSettingService.Sites.Where(site => site.IsInternetSite).Select(site => site.Id);
            siteListSettingService.RemoveSites(siteToRemove);
        }
    }
}

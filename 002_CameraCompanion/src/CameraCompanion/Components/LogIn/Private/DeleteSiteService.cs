/*
 * Deletes a stored site after the user confirms in a Yes/No message box. Local sites are removed
 * straight from the site service. Internet sites first need runtime credentials, signing in if
 * none are held. Then, under a progress dialog, the code reads the remote site's version, removes
 * the remote site and only then removes the local entry. A web exception during that work clears
 * the runtime credentials.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.SignIn;
using CameraCompanion.Components.Progress;
using CameraCompanion.Properties;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.SignIn.OAuth;
using CameraCompanion.Sites;
using CameraCompanion.Sites.LogIn.Private;
using Telvonex.Web;

namespace CameraCompanion.Components.LogIn.Private
{
    internal class DeleteSiteService : IDeleteSiteService
    {
        private readonly ISiteService siteService;
        private readonly IViewService viewService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ISignInService signInService;
        private readonly IInternetSiteService internetSiteService;
        private readonly IProgressService progressService;

        public DeleteSiteService(ISiteService siteService, IViewService viewService, ITokenCredentialsService tokenCredentialsService, ISignInService signInService, IInternetSiteService internetSiteService, IProgressService progressService)
        {
            this.siteService = siteService;
            this.viewService = viewService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.signInService = signInService;
            this.internetSiteService = internetSiteService;
            this.progressService = progressService;
        }

        /// <summary>
        /// Returns false when the id is unknown, the user declines or sign-in fails. For local
        /// sites it returns the removal result. For internet sites it returns whether credentials
        /// are still held afterwards, not whether the local entry was removed.
        /// </summary>
        public async Task<bool> DeleteSiteAsync(Guid id, IViewModelBase host)
        {
            Log.Info("ControlEvent - Execute delete site id: {0}", id);
            var siteToDelete = siteService.Sites.FirstOrDefault(site => site.Id == id);
            if (siteToDelete == null)
            {
                Log.Error("Site {0} could not be found, unable to delete.", id);
                return false;
            }
            // No is passed as the default result, and only an explicit Yes counts as confirmation.
            bool confirmation = viewService.ShowMessageBox(
                host,
                ResourcesExtension.FormatUI(Resources.DeleteSite_Confirmation, siteToDelete.Name),
                Resources.DeleteSite_Title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Asterisk,
                MessageBoxResult.No) == MessageBoxResult.Yes;
            if (!confirmation)
            {
                return false;
            }
            if (siteToDelete.IsInternetSite)
            {
                if (!tokenCredentialsService.HasRuntimeCredentials)
                {
                    bool signInSuccess = signInService.SignIn(host, true, true);
                        
                    if (!signInSuccess)
                    {
                        return false;
                    }
                }

                try
                {
                    // The async method starts running when it is called, before the dialog is
                    // shown. CancellationToken.None means the work cannot be cancelled from here.
                    await progressService.ShowProgressDialogAsync(
                        host,
                        TryRemoveInternetSiteAsync(siteToDelete, CancellationToken.None),
                        Resources.DeleteSite_Title,
                        ResourcesExtension.FormatUI(Resources.DeleteSite_Progress, siteToDelete.Name),
                        ResourcesExtension.FormatUI(Resources.DeleteSite_Failed, siteToDelete.Name));
                }
                catch (TelvonexWebException)
                {
                    Log.Warn("Removing credentials since unable to delete, possibly mismatched credentials");
                    tokenCredentialsService.RemoveRuntimeCredentials();
                }
                // Example: after a web exception the credentials were just removed, so this
                // returns false. After a successful remote delete it returns true even if the
                // local RemoveSite call logged a failure.
                return tokenCredentialsService.HasRuntimeCredentials;
            }
            else
            {
                return RemoveSite(siteToDelete.Id);
            }
        }

        /// <summary>
        /// The remote version is copied onto the same site object that is then passed to
        /// RemoveSiteAsync.
        /// </summary>
        private async Task TryRemoveInternetSiteAsync(Site siteToDelete, CancellationToken ct)
        {
            var internetSite = await internetSiteService.GetSiteAsync(
                siteToDelete,
                tokenCredentialsService.GetRuntimeCredentials(),
                ct);
            siteToDelete.InternetVersion = internetSite.Version;

            await internetSiteService.RemoveSiteAsync(
                siteToDelete,
                tokenCredentialsService.GetRuntimeCredentials(),
                ct);
            // Reached only if both remote calls complete without throwing. The boolean result is
            // discarded here, and a failure is only logged.
            RemoveSite(siteToDelete.Id);
        }

        /// <summary>
        /// Wraps siteService.RemoveSite so that a failed removal is logged before false is
        /// returned.
        /// </summary>
        private bool RemoveSite(Guid id)
        {
            if (siteService.RemoveSite(id))
            {
                return true;
            }
            Log.Error("Failed to delete site {0}", id);
            return false;
        }
    }
}

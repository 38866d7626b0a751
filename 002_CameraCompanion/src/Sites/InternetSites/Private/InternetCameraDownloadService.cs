/*
 * Loads internet camera sites into the shared site store and keeps them current. DownloadAsync
 * first seeds the store from saved settings and then refreshes without syncing the site list,
 * while the public UpdateAsync syncs the site list before refreshing. Both public entry points use
 * the store's IsDownloading flag, checked and set under syncLock, so only one run happens at a
 * time and an overlapping call returns at once instead of waiting. The private UpdateAsync needs
 * sign-in credentials, creates the token source that Cancel acts on, and writes the store back to
 * settings only when a site was downloaded.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web;
using Telvonex.Web.OAuth;
using CameraCompanion.SignIn.OAuth;

namespace CameraCompanion.Sites.InternetSites.Private
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "CancellationTokenSource does not need disposing.")]
    internal class InternetCameraDownloadService : IInternetCameraDownloadService
    {
        private readonly object syncLock = new object();
        private readonly IInternetSiteListSyncService internetSiteListSyncService;
        private readonly IInternetSiteService internetSiteService;
        private readonly IInternetSiteSettingService internetSiteSettingService;
        private readonly IInternetSiteStore internetSiteStore;
        private readonly ISiteService siteService;
        private readonly ITokenCredentialsService tokenCredentialsService;

        private CancellationTokenSource cts;

        public InternetCameraDownloadService(IInternetSiteListSyncService internetSiteListSyncService, IInternetSiteService internetSiteService, IInternetSiteSettingService internetSiteSettingService, IInternetSiteStore internetSiteStore, ISiteService siteService, ITokenCredentialsService tokenCredentialsService)
        {
            this.internetSiteListSyncService = internetSiteListSyncService;
            this.internetSiteService = internetSiteService;
            this.internetSiteSettingService = internetSiteSettingService;
            this.internetSiteStore = internetSiteStore;
            this.siteService = siteService;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task DownloadAsync()
        {
            lock (syncLock)
            {
                // A second caller returns immediately; it does not wait for the running download
                // to finish.
                if (internetSiteStore.IsDownloading) return;
                internetSiteStore.IsDownloading = true;
            }

            // Seeding the store from settings lets the version check below skip sites that are
            // already saved and current.
            foreach (StoredInternetSite internetSite in internetSiteSettingService.GetInternetSites())
            {
                internetSiteStore.StoreSite(internetSite);
            }

            try
            {
                await UpdateAsync(syncSites: false);
            }
            finally
            {
                // Clearing the flag in finally lets a later call run even when the update threw.
                lock (syncLock) internetSiteStore.IsDownloading = false;
            }
        }

        public async Task UpdateAsync()
        {
            lock (syncLock)
            {
                if (internetSiteStore.IsDownloading)
                {
                    return;
                }

                internetSiteStore.IsDownloading = true;
            }

            try
            {
                Telvonex.Core.Logging.Log.Info("Start updating internet cameras");
                await UpdateAsync(syncSites: true);
                Telvonex.Core.Logging.Log.Info("Finished updating internet cameras");
            }
            finally
            {
                lock (syncLock) internetSiteStore.IsDownloading = false;
            }
        }

        /// <summary>
        /// While a run is active, this cancels its token, and the store is cleared once the
        /// cancellation reaches the TaskCanceledException handler; otherwise the store is cleared
        /// at once.
        /// </summary>
        public void Cancel()
        {
            Telvonex.Core.Logging.Log.Info("Cancel downloading of internet cameras");
            if (internetSiteStore.IsDownloading && cts != null)
            {
                cts.Cancel();
            }
            else
            {
                internetSiteStore.Clear();
            }
        }

        private async Task UpdateAsync(bool syncSites)
        {
            TokenCredentials credentials = tokenCredentialsService.GetCredentials();

            // Without credentials nothing is fetched, and the store and settings stay as they are.
            if (credentials == null)
            {
                Telvonex.Core.Logging.Log.Info("Not signed in to SolmeBex");
                return;
            }

            // Each run replaces the source, so Cancel always targets the most recent run.
            cts = new CancellationTokenSource();
            bool updated = await UpdateInternetCamerasAsync(syncSites, credentials, cts.Token);
            if (updated)
            {
                // Persisting only when at least one site was downloaded leaves settings untouched
                // after failed, cancelled or no-change runs; removals alone do not set this flag.
                internetSiteSettingService.SetInternetSites(internetSiteStore.GetSites());
            }
        }

        private async Task<bool> UpdateInternetCamerasAsync(bool syncSites, TokenCredentials credentials, CancellationToken ct)
        {
            try
            {
                Telvonex.Core.Logging.Log.Info("Starting download of internet cameras from SolmeBex...");
                if (syncSites)
                {
                    // Only the UpdateAsync path refreshes the site list before the store is
                    // compared.
                    await internetSiteListSyncService.SynchronizeSiteListAsync(credentials, ct);
                }
                bool updated = await UpdateInternetSiteStoreAsync(credentials, ct);
                Telvonex.Core.Logging.Log.Info("Download of internet cameras finished.");
                return updated;
            }
            catch (InvalidCredentialsWebException ex)
            {
                // if it is because we have invalid credentials, remove the tokens and ask user to sign in again.
                Telvonex.Core.Logging.Log.Warn("The token credentials are invalid: {0}", ex);
                // With the credentials removed, later runs stop at the null-credentials check
                // until the user signs in again.
                tokenCredentialsService.RemoveCredentials();
                return false;
            }
            catch (TelvonexWebException ex)
            {
                // IGNORE. We can't recover from web exceptions            
                Telvonex.Core.Logging.Log.Warn("An error occurred with the request to SolmeBex. {0}", ex);
                return false;
            }
            catch (TaskCanceledException)
            {
                Telvonex.Core.Logging.Log.Info("Download of internet cameras cancelled.");
                // A cancelled run leaves no partial store behind, and returning false keeps the
                // saved settings unchanged.
                internetSiteStore.Clear();
                return false;
            }
        }

        private async Task<bool> UpdateInternetSiteStoreAsync(TokenCredentials credentials, CancellationToken ct)
        {
            bool updated = false;
            // This is a deferred query, so each enumeration below re-reads siteService.Sites.
            var localSites = siteService.Sites.Where(s => s.IsInternetSite);
            // GetSites returns a copied list, so this snapshot stays fixed while the store is
            // changed below.
            var storedSites = internetSiteStore.GetSites();

            // A stored site is removed when no local internet site has an InternetId equal to its
            // Id.
            var sitesToRemove = storedSites.Where(storedSite => !localSites.Contains(site => storedSite.Id.Equals(site.InternetId)));
            internetSiteStore.RemoveSites(sitesToRemove);

            foreach (var localSite in localSites)
            {
                // The store is keyed by Id, so the snapshot holds at most one match and
                // SingleOrDefault cannot find duplicates.
                var storedInternetSite = storedSites.SingleOrDefault(s => s.Id.Equals(localSite.InternetId));
                // For example, a local version of 3 against a stored version of 2 triggers a
                // download, but 2 against 2 is skipped.
                if (storedInternetSite == null ||
                    localSite.InternetVersion > storedInternetSite.Version)
                {
                    // Sites are fetched one after another, each with the run's token, so a cancel
                    // stops the loop at the next request.
                    var internetSite = await internetSiteService.GetSiteAsync(localSite, credentials, ct);
                    Telvonex.Core.Logging.Log.Info("Storing site. LocalSite: {0}, DownLoadedSite {1}", localSite, internetSite);
                    internetSiteStore.StoreSite(new StoredInternetSite(localSite.Id, internetSite));
                    updated = true;
                }
            }
            return updated;
        }
    }
}

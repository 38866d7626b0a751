/*
 * Uploads sites that are stored locally but are not yet internet sites. Each upload adds the site
 * with its stored cameras and records the internet id and version that come back. If the add
 * throws ExistingSiteException, the local copy is either dropped in favour of an internet site
 * with the same name and the same cameras, or the site list is synced, the local site renamed and
 * the upload retried. The retry repeats until an add succeeds, a duplicate is found or another
 * exception escapes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Web.OAuth;
using CameraCompanion.Cameras;
using CameraCompanion.Settings;

namespace CameraCompanion.Sites.InternetSites.Private
{

    internal class UploadInternetSiteService : IUploadInternetSiteService
    {
        #region Fields

        private readonly ISiteService siteService;
        private readonly IApplicationSiteSettingsRepository applicationSiteSettingsRepository;
        private readonly IInternetSiteService internetSiteService;
        private readonly IAddInternetSiteService addInternetSiteService;
        private readonly ISiteListSettingService siteListSettingService;
        private readonly IInternetSiteListSyncService internetSiteListSyncService;
        private readonly ICameraService cameraService;
        #endregion

        /// <summary>
        /// Constructor, uses dependency injection
        /// </summary>
        public UploadInternetSiteService(ISiteService siteService,
            IApplicationSiteSettingsRepository applicationSiteSettingsRepository,
            IInternetSiteService internetSiteService,
            IAddInternetSiteService addInternetSiteService,
            ISiteListSettingService siteListSettingService,
            IInternetSiteListSyncService internetSiteListSyncService,
            ICameraService cameraService)
        {
            this.siteService = siteService;
            this.applicationSiteSettingsRepository = applicationSiteSettingsRepository;
            this.internetSiteService = internetSiteService;
            this.addInternetSiteService = addInternetSiteService;
            this.siteListSettingService = siteListSettingService;
            this.internetSiteListSyncService = internetSiteListSyncService;
            this.cameraService = cameraService;
        }

        /// <inheritdoc />
        public async Task UploadAllNonInternetSitesAsync(TokenCredentials credentials, CancellationToken ct)
        {
            Log.Info("Uploading Non-Internet sites");
            // ToList starts every upload before WhenAll waits, so all sites upload concurrently;
            // one failing upload faults the combined task once all have finished.
            await Task.WhenAll(siteService.Sites
                .Where(s => !s.IsInternetSite)
                .Select(notUploadedSite => UploadNonInternetSiteAsync(notUploadedSite, credentials, ct)).ToList());
        }

        /// <inheritdoc />
        public async Task UploadNonInternetSiteAsync(Site siteToUpload, TokenCredentials credentials, CancellationToken ct)
        {
            Log.Info("Uploads existing non-internet site to internet. id: {0}, name: {1}", siteToUpload.Id, siteToUpload.Name);
            
            // The cameras are read once and used both for the add and for the duplicate
            // comparison.
            var cameras = applicationSiteSettingsRepository.GetCamerasForSite(siteToUpload.Id);

            var existingName = false;
            IEnumerable<Site> sites = null;
            try
            {
                var addedInternetSite = await addInternetSiteService.AddSiteAsync(siteToUpload, cameras, credentials, ct);
                // Reached only when the add succeeds, and it stores the internet id and version
                // under the local site id.
                siteListSettingService.SetInternetSiteInfo(siteToUpload.Id, addedInternetSite.InternetId, addedInternetSite.InternetVersion);
            }
            catch (ExistingSiteException e)
            {
                // Only ExistingSiteException is handled here; any other failure from the add goes
                // to the caller.
                Log.Info("A site with the same name already exists: {0}", e);
                sites = e.ExistingSites;
                existingName = true;
            }

            if (existingName)
            {
                // Names are compared with ==, so the match is exact and case-sensitive.
                var siteOnInternetWithSameName = sites.FirstOrDefault(s => s.Name == siteToUpload.Name);
                // The site in use while the camera service is logged in is never treated as a
                // duplicate, so it is renamed instead. The internet site is fetched only if the
                // first two conditions hold.
                if (siteOnInternetWithSameName != null 
                    && !(cameraService.IsLoggedIn && siteService.CurrentSite.Id == siteToUpload.Id)
                    && await IsDuplicateSiteAsync(siteOnInternetWithSameName, credentials, cameras, ct))
                {
                    Log.Info("Duplicate sites with name {0} exist.", siteOnInternetWithSameName);
                    RemoveLocalDuplicateSite(siteToUpload, siteOnInternetWithSameName);
                }
                else
                {
                    await RenameAndSyncLocalSiteAsync(siteToUpload, credentials, ct);
                }
            }
        }

        /// <summary>
        /// Is the combination of site name and cameras a duplicate on the internet
        /// </summary>
        private async Task<bool> IsDuplicateSiteAsync(Site siteOnInternetWithSameName, TokenCredentials credentials, IEnumerable<StoredCamera> cameras, CancellationToken ct)
        {
            var siteOnInternet = await internetSiteService.GetSiteAsync(siteOnInternetWithSameName, credentials, ct);
            // Counts are compared first, so differently sized camera sets are rejected without
            // matching.
            if (cameras.Count() != siteOnInternet.Cameras.Count())
            {
                return false;
            }
            foreach (var storedCamera in cameras)
            {
                // A camera matches on both serial number and video source index; for example,
                // local A/0 and A/1 against internet A/0 and B/0 pass the count check but fail on
                // A/1.
                if (!siteOnInternet.Cameras.Contains(c => c.SerialNumber == storedCamera.SerialNumber && c.VideoSource == storedCamera.VideoSourceIndex))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Remove the local duplicate site name, so  we use the one from the internet
        /// </summary>
        private void RemoveLocalDuplicateSite(Site siteToUpload, Site siteOnInternetWithSameName)
        {
            // If the site being removed is the current one, the current site is first switched to
            // the local site that carries the internet site's id; First throws if no such site
            // exists.
            if (siteToUpload.Id == siteService.CurrentSite.Id)
            {
                siteService.CurrentSite = siteService.Sites.First(site => site.InternetId == siteOnInternetWithSameName.InternetId);
            }
            // The removal comes after the switch, so the current site never refers to the removed
            // entry.
            siteListSettingService.RemoveSite(siteToUpload.Id);
        }

        /// <summary>
        /// Change the local name and try uploaded again
        /// </summary>
        private async Task RenameAndSyncLocalSiteAsync(Site siteToUpload, TokenCredentials credentials, CancellationToken ct)
        {
            Log.Info("Renaming and syncing local site {0}. ", siteToUpload);
            // update internet id, fix site names on device
            await internetSiteListSyncService.SynchronizeSiteListAsync(credentials, ct);

            // The new name is suggested from the site's existing name.
            siteListSettingService.RenameSite(siteToUpload.Id, siteService.SuggestNewSiteName(siteToUpload.Name));
            // The site is read again from the settings so that the retry uploads the renamed
            // entry.
            siteToUpload = siteListSettingService.Sites.First(s => s.Id == siteToUpload.Id);
            // This is a recursive retry, so a new name that also collides goes through the same
            // duplicate-or-rename handling again.
            await UploadNonInternetSiteAsync(siteToUpload, credentials, ct);
        }


    }
}

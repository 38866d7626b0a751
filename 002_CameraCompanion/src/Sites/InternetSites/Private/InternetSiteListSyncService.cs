/*
 * Mirrors the list of SolmeBex sites into the local site list. SynchronizeSiteListAsync fetches
 * the remote sites once and runs three passes over them: refresh name and version of sites already
 * linked, add remote sites not yet linked, and drop local internet sites the server no longer
 * lists. Local and remote sites are matched by InternetId. The current site is left out of the
 * refresh pass, and removal spares it while the camera service reports a login.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using Telvonex.Web;
using Telvonex.Web.OAuth;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class InternetSiteListSyncService : IInternetSiteListSyncService
    {
        private readonly ISiteService siteService;
        private readonly ISiteListSettingService siteListSettingService;
        private readonly IInternetSiteService internetSiteService;
        private readonly ICameraService cameraService;

        public InternetSiteListSyncService(ISiteService siteService, 
            ISiteListSettingService siteListSettingService, 
            IInternetSiteService internetSiteService,
            ICameraService cameraService)
        {
            this.siteService = siteService;
            this.siteListSettingService = siteListSettingService;
            this.internetSiteService = internetSiteService;
            this.cameraService = cameraService;
        }

        public async Task SynchronizeSiteListAsync(TokenCredentials credentials, CancellationToken ct)
        {
            Log.Info("Start synchronizing site info.");
            // The remote result is materialized once so all three passes and the logging work on
            // the same snapshot.
            var sites = (await internetSiteService.ListSitesAsync(credentials, ct)).ToList();
            Log.Info("{0} sites listed from SolmeBex.", sites.Count);
            Log.Info("Sites from SolmeBex:\n{0}", string.Join(", ", sites));
            UpdateNameAndInternetVersionInSiteList(sites);
            AddInternetSitesToSiteList(sites);
            RemoveInternetSitesFromSiteList(sites);
            Log.Info("End synchronizing site info.");
        }

        /// <summary>
        /// Pairs remote and local sites with an inner join on InternetId, so only sites linked on
        /// both sides are considered.
        /// </summary>
        private void UpdateNameAndInternetVersionInSiteList(IEnumerable<Site> internetSites)
        {
            var sites = siteService.Sites.ToList();
            Log.Info("Sites in SiteService :\n{0}", string.Join(", ", sites));
            // With no current site the id falls back to Guid.Empty, which then excludes nothing
            // from the update.
            var currentSiteId = siteService.CurrentSite == null ? System.Guid.Empty : siteService.CurrentSite.Id;
            var updatableSites = internetSites.Join(sites, internetSite => internetSite.InternetId, site => site.InternetId, (internetSite, site) => new UpdatableSite(site, internetSite)).ToList();
            foreach (var updatableSite in updatableSites)
            {
                Log.Info("Site to Update:\n{0}", updatableSite);
                // If we want to keep sites coherent with SolmeBex we need to avoid auto updating local site
                if (updatableSite.OldSite.Id != currentSiteId && !updatableSite.HasSameVersion())
                {
                    Log.Info("Update site: {0} with info from site: {1}", updatableSite.OldSite, updatableSite.NewSite);
                    UpdateSite(updatableSite.OldSite, updatableSite.NewSite);
                }
            }
        }

        /// <summary>
        /// Records the remote id and version before applying the remote name to the local site.
        /// </summary>
        private void UpdateSite(Site site, Site internetSite)
        {
            Log.Info("Updating site {0} with info from internet site {1}", site, internetSite);
            siteListSettingService.SetInternetSiteInfo(site.Id, internetSite.InternetId, internetSite.InternetVersion);
            siteListSettingService.RenameSite(site.Id, internetSite.Name);
        }

        /// <summary>
        /// Adds each remote site whose InternetId has no local counterpart, carrying over its name,
        /// id and version.
        /// </summary>
        private void AddInternetSitesToSiteList(IEnumerable<Site> internetSites)
        {
            var sites = siteService.Sites.ToList();
            var sitesToBeAdded = internetSites.Where(internetSite => !sites.Contains(site => site.InternetId == internetSite.InternetId)).ToList();
            foreach (var internetSite in sitesToBeAdded)
            {
                Log.Info("Adding site: {0}", internetSite);
                siteService.AddNewSite(internetSite.Name, internetSite.InternetId, internetSite.InternetVersion);
            }
        }

        private void RemoveInternetSitesFromSiteList(IEnumerable<Site> internetSites)
        { 
            // Only sites flagged as internet sites are candidates, so purely local sites are never
            // removed here.
            var sitesToBeRemoved = siteService.Sites.Where(localSite => localSite.IsInternetSite && !internetSites.Contains(internetSite => internetSite.InternetId == localSite.InternetId));
            foreach (var site in sitesToBeRemoved)
            {
                // While logged in, a site is removed only when a current site exists and is a
                // different one; so the current site is kept, and nothing is removed if there is
                // no current site.
                if (!cameraService.IsLoggedIn || (siteService.CurrentSite != null && siteService.CurrentSite.Id != site.Id))
                {
                    Log.Info("Removing site: {0}", site);
                    siteService.RemoveSite(site.Id);
                }
            }
        }

        /// <summary>
        /// Pairs a local site (OldSite) with its remote counterpart (NewSite); HasSameVersion
        /// compares their InternetVersion values.
        /// </summary>
        private class UpdatableSite
        {
            public UpdatableSite(Site oldSite, Site newSite)
            {
                OldSite = oldSite;
                NewSite = newSite;
            }

            public Site OldSite { get; private set; }
            public Site NewSite { get; private set; }
            
            public bool HasSameVersion()
            {
                return OldSite.InternetVersion == NewSite.InternetVersion;
            }

            public override string ToString()
            {
                return "OldSite: " + OldSite + ", " + "NewSite: " + NewSite;
            }
        }
    }
}

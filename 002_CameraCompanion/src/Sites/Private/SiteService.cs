/*
 * Front service for sites that adds id generation, name suggestions, validation and change events
 * on top of the list setting service, which holds the data. Setting the current site checks that
 * the site is in the list and raises CurrentSiteChanged only for null or for a different id. A
 * rename is followed by a synchronisation of internet sites, whose service is resolved lazily.
 * SiteListChanged is raised only through RefreshSites, not by adding or removing sites.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Sites.Private
{
   internal class SiteService : ISiteService
   {
      /// <summary>
      /// Lazy, so the sync service is created only when a rename first needs it.
      /// </summary>
      private readonly Lazy<IInternetSiteSyncService> internetSiteSyncService;
      private readonly ISiteNameHelper siteNameHelper;
      private readonly ISiteListSettingService siteListSettingService;
      /// <summary>
      /// Read once at construction; later changes to the default name source are not seen.
      /// </summary>
      private readonly string defaultSiteName;

      public SiteService(IDefaultSiteName defaultSiteName, Lazy<IInternetSiteSyncService> internetSiteSyncService, ISiteNameHelper siteNameHelper, ISiteListSettingService siteListSettingService)
      {
         this.defaultSiteName = defaultSiteName.Value;
         this.internetSiteSyncService = internetSiteSyncService;
         this.siteNameHelper = siteNameHelper;
         this.siteListSettingService = siteListSettingService;
      }

      public Site CurrentSite
      {
         get
         {
            return this.siteListSettingService.CurrentSite;
         }
         set
         {
            // Membership is checked by id, so a different instance with the same id is accepted;
            // an unknown site throws before anything changes.
            if (value != null && !this.Sites.Any(site => site.Id.Equals(value.Id)))
            {
               string messageFormat = "The site with name {0} and id {1} has not been added to the site service and therefore it cannot be set as the current site.";
               throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, messageFormat, value.Name, value.Id));
            }

            // Null is always passed through and announced, even when no site was current. A site
            // with the current id is ignored, so a changed name or internet field is not stored
            // this way.
            if (value == null || this.siteListSettingService.CurrentSite == null || this.siteListSettingService.CurrentSite.Id != value.Id)
            {
               this.siteListSettingService.CurrentSite = value;
               this.OnCurrentSiteChanged(System.EventArgs.Empty);
            }
         }
      }

      public IEnumerable<Site> Sites
      {
         get
         {
            return this.siteListSettingService.Sites;
         }
      }

      public Site AddNewSite(string siteName)
      {
         return this.AddNewSite(siteName, null);
      }

      public Site AddNewSite(string siteName, string internetId, int? internetVersion = null)
      {
         // Each new site gets a fresh Guid; names are not checked for uniqueness.
         var newSite = new Site(siteName, Guid.NewGuid(), internetId, internetVersion);
         this.siteListSettingService.AddNewSite(newSite);
         return newSite;
      }
      
      public Site AddNewCurrentSite(string siteName)
      {
         var site = this.AddNewSite(siteName);
         // The validating setter accepts the site because it was just added, and it raises
         // CurrentSiteChanged because the id is new.
         this.CurrentSite = site;
         return site;
      }

      public bool RemoveSite(Guid id)
      {
         // Raises no CurrentSiteChanged here, even when the removed site was current and the
         // setting service picked a new one.
         return this.siteListSettingService.RemoveSite(id);
      }

      public event EventHandler<EventArgs> CurrentSiteChanged;

      public event EventHandler<EventArgs> SiteListChanged;

      public string SuggestNewSiteName(string name = null)
      {
         var nameToBase = string.IsNullOrWhiteSpace(name) ? this.defaultSiteName : name;
         // Null or blank names fall back to the default name; the existing names are passed so the
         // helper can avoid them.
         return this.siteNameHelper.SuggestNewName(nameToBase, this.Sites.Select(s => s.Name));
      }

      public async Task RenameSiteAsync(string newSiteName)
      {
         // A current site must be set, since its id is read here.
         this.siteListSettingService.RenameSite(this.CurrentSite.Id, newSiteName);
         // The sync increments the local version and is given no cancellation.
         await this.internetSiteSyncService.Value.SynchronizeAsync(incrementLocalVersion: true, ct: System.Threading.CancellationToken.None);
      }

      public void RefreshSites()
      {
         this.OnListOfSitesChanged(EventArgs.Empty);
      }

      protected virtual void OnListOfSitesChanged(EventArgs e)
      {
         this.RaiseEvent(this.SiteListChanged, e);
      }

      protected virtual void OnCurrentSiteChanged(EventArgs e)
      {
         this.RaiseEvent(this.CurrentSiteChanged, e);
      }

      private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
      {
         if (handler != null)
         {
            handler(this, e);
         }
      }
   }
}

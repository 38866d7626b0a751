/*
 * Keeps the site list and the current site, each held in an injected value holder, consistent with
 * each other and with the application and user settings repositories, which group settings by site
 * id. Reads and writes of the list and the current site run under one lock object. When a site
 * that is current is renamed, removed or given new internet info, the current site is replaced as
 * well. Setting a current site also selects its settings group in both repositories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Common.Settings;
using CameraCompanion.Settings;

namespace CameraCompanion.Sites.Private
{
   internal class SiteListSettingService : ISiteListSettingService
   {
      /// <summary>
      /// Monitor locks are reentrant, which RemoveSites and SetInternetSiteInfo rely on when they
      /// use the CurrentSite accessors while already holding this lock.
      /// </summary>
      private readonly object siteListLock = new object();
      private readonly ISiteList siteList;
      private readonly ICurrentSite currentSite;
      private readonly IApplicationSiteSettingsRepository appSettingsRepository;
      private readonly IUserSiteSettingsRepository userSettingsRepository;

      public SiteListSettingService(ISiteList siteList, ICurrentSite currentSite, IApplicationSiteSettingsRepository appSettingsRepository, IUserSiteSettingsRepository userSettingsRepository)
      {
         this.siteList = siteList;
         this.currentSite = currentSite;
         this.appSettingsRepository = appSettingsRepository;
         this.userSettingsRepository = userSettingsRepository;
      }

      public Site CurrentSite
      {
         get
         {
            lock (siteListLock)
            {
               // A current site counts only while the list is non-empty and its id is not
               // Guid.Empty; otherwise null is returned even if the holder has a value.
               if (this.siteList.Value.Any() && this.currentSite.Value != null && currentSite.Value.Id != Guid.Empty)
               {
                  return this.currentSite.Value;
               }

               return null;
            }
         }
         set
         {
            lock (siteListLock)
            {
               Log.Info("Setting current site: {0}", value);
               // Clearing the current site leaves the repositories' selected groups unchanged.
               if (value == null)
               {
                  this.currentSite.Value = null;
                  return;
               }

               // Both repositories switch to the site's group, keyed by id and named by the site
               // name, before the current site is stored.
               this.appSettingsRepository.SetSettingsGroup(value.Id, value.Name);
               this.userSettingsRepository.SetSettingsGroup(value.Id, value.Name);

               // A new Site built from the given fields is stored, not the caller's instance.
               var newSite = new Site(value.Name, value.Id, value.InternetId, value.InternetVersion);
               this.currentSite.Value = newSite;
            }
         }
      }

      public IEnumerable<Site> Sites
      {
         get
         {
            lock (siteListLock)
            {
               // Returns the stored list itself; the lock covers only fetching the reference, not
               // the caller's enumeration.
               return this.siteList.Value;
            }
         }
      }

      public void AddNewSite(Site newSite)
      {
         lock (siteListLock)
         {
            // The list is changed in place and then assigned back to the holder; duplicate ids are
            // not checked here.
            var list = this.siteList.Value;
            list.Add(newSite);
            this.siteList.Value = list;
         }
      }

      public event EventHandler<EventArgs> SiteNameChanged;

      public void RenameSite(Guid siteId, string newSiteName)
      {
         lock (siteListLock)
         {
            // The predicate finds the first site with the id; -1 means no match, and then nothing
            // changes and no event is raised.
            var siteToUpdateIndex = this.siteList.Value.IndexOf(site => siteId.Equals(site.Id));
            if (siteToUpdateIndex > -1)
            {
               var existingSite = this.siteList.Value[siteToUpdateIndex];
               var newSite = new Site(newSiteName, siteId, existingSite.InternetId, existingSite.InternetVersion);
               Log.Info("Renaming site {0}, New name: {1}", existingSite, newSiteName);
               // The rename works on a copy and replaces one slot; the id and internet fields are
               // kept, and only the name changes.
               var list = this.siteList.Value.ToList();
               list[siteToUpdateIndex] = newSite;
               this.siteList.Value = list;

               if (this.currentSite.Value != null && this.currentSite.Value.Id.Equals(siteId))
               {
                  this.currentSite.Value = newSite;
               }

               this.appSettingsRepository.RenameSettingsGroup(siteId, newSiteName);
               this.userSettingsRepository.RenameSettingsGroup(siteId, newSiteName);

               // The event fires while the lock is still held, so handlers run inside it.
               OnSiteNameChanged(EventArgs.Empty);
            }
         }
      }

      public bool RemoveSite(Guid id)
      {
         return this.RemoveSites(new [] { id });
      }

      public bool RemoveSites(IEnumerable<Guid> siteIds)
      {
         lock (siteListLock)
         {
            Log.Info("Remove sites called for ids: {0}", siteIds);
            // Returns false when none of the ids is in the list, and then nothing is touched,
            // including the settings groups.
            if (this.siteList.Value.Any(site => siteIds.Contains(site.Id)))
            {
               IList<Site> newSiteList = this.siteList.Value.Where(site => !siteIds.Contains(site.Id)).ToList();
               
               // If the current site is removed, the first remaining site becomes current, or null
               // when none remain. For example, removing the current A from [A,B,C] makes B
               // current and selects B's settings groups.
               if (this.CurrentSite != null && siteIds.Contains(this.CurrentSite.Id))
               {
                  this.CurrentSite = newSiteList.FirstOrDefault();
               }

               this.siteList.Value = newSiteList;
               // Groups are removed for every requested id, including ids that were not in the
               // list.
               foreach (var id in siteIds)
               {
                  this.appSettingsRepository.RemoveSettingsGroup(id);
                  this.userSettingsRepository.RemoveSettingsGroup(id);
               }

               return true;
            }
         }

         return false;
      }

      public void SetInternetSiteInfo(Guid id, string internetId, int? internetVersion)
      {
         // Checked before the lock is taken.
         Parameter.RequiresNotNullOrWhiteSpace(internetId);
         lock (siteListLock)
         {
            if (this.siteList.Value.Any(s => id.Equals(s.Id)))
            {
               var newList = new List<Site>();
               foreach (var site in this.siteList.Value)
               {
                  // Rebuilds the list in the same order, with a new Site for the matching id that
                  // keeps its name; the other sites keep their instances.
                  newList.Add(site.Id.Equals(id) ? new Site(site.Name, id, internetId, internetVersion) : site);
               }

               this.siteList.Value = newList;

               if (this.CurrentSite != null)
               {
                  if (this.CurrentSite.Id.Equals(id))
                  {
                     // Replaced through the setter, which also selects the site's settings groups
                     // again.
                     this.CurrentSite = new Site(this.CurrentSite.Name, id, internetId, internetVersion);
                  }
               }
            }
         }
      }

      protected virtual void OnSiteNameChanged(EventArgs e)
      {
         // Copying the delegate to a local keeps an unsubscription between the null check and the
         // call from causing a null invocation.
         EventHandler<EventArgs> handler = SiteNameChanged;
         if (handler != null)
         {
            handler(this, e);
         }
      }
   }
}

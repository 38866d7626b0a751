/*
 * Holds the downloaded internet sites in a dictionary keyed by site Id, with one lock guarding
 * every read and write. The change event fires after a store, and after a removal that took
 * something out, but not after Clear. IsDownloading is an unguarded property, and callers that
 * need it atomic must lock around it themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class InternetSiteStore : IInternetSiteStore
    {
        private readonly IDictionary<string, StoredInternetSite> storedInternetSites;
        private readonly object collectionLock = new object();

        public InternetSiteStore()
        {
            storedInternetSites = new Dictionary<string, StoredInternetSite>();
        }

        public bool IsDownloading { get; set; }

        public event EventHandler IsCollectionChanged;

        public void Clear()
        {
            lock (collectionLock)
            {
                this.storedInternetSites.Clear();
            }
        }

        public IEnumerable<StoredInternetSite> GetSites()
        {
            lock (collectionLock)
            {
                // Returning a copy lets callers enumerate while other threads change the store.
                return new List<StoredInternetSite>(this.storedInternetSites.Values);
            }
        }

        public void StoreSite(StoredInternetSite storedInternetSite)
        {
            lock (collectionLock)
            {
                Telvonex.Core.Logging.Log.Info("Storing site {0}", storedInternetSite);
                // The indexer replaces an existing entry with the same Id instead of throwing.
                this.storedInternetSites[storedInternetSite.Id] = storedInternetSite;
            }

            // The event is raised after the lock is released, so handlers run without holding it.
            RaiseEvent(this.IsCollectionChanged);
        }

        public void RemoveSites(IEnumerable<StoredInternetSite> storedInternetSitesToRemove)
        {
            bool isChanged = false;
            lock (collectionLock)
            {
                Telvonex.Core.Logging.Log.Info("Removing sites {0}", string.Join(",", this.storedInternetSites));
                // The input is materialized once; ids that are not present are skipped.
                foreach (var siteToRemove in storedInternetSitesToRemove.ToList())
                {
                    if (this.storedInternetSites.Remove(siteToRemove.Id)) isChanged = true;
                }
            }
            // At most one event is raised per call, and only if something was removed.
            if (isChanged) RaiseEvent(this.IsCollectionChanged);
        }

        private void RaiseEvent(EventHandler handler)
        {
            // Taking the handler as a parameter means the null check and the call use the same
            // delegate.
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}

/*
 * Declares a store of StoredInternetSite entries: read all, store one at a time, remove a batch,
 * or clear, plus an IsDownloading flag.
 */
using System;
using System.Collections.Generic;
using Telvonex.Core.DependencyInjection;
using Telvonex.Web.OAuth;
using CameraCompanion.Sites.InternetSites.Private.Srv;

namespace CameraCompanion.Sites.InternetSites
{
    [SingleInstance]
    public interface IInternetSiteStore
    {
        void Clear();
        IEnumerable<StoredInternetSite> GetSites();
        void RemoveSites(IEnumerable<StoredInternetSite> storedInternetSitesToRemove);
        void StoreSite(StoredInternetSite storedInternetSite);
        /// <summary>
        /// The plain EventHandler type gives subscribers no details of what changed, so they need
        /// GetSites to see the new contents.
        /// </summary>
        event EventHandler IsCollectionChanged;
        bool IsDownloading { get; set; }
    }
}

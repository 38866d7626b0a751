/*
 * Holds the parsed update feed: its LatestUpdate timestamp and the list of releases, which must
 * not be null but may be empty when the feed has no ProductVersion elements.
 */
using System;
using System.Collections.Generic;
using Telvonex.Core.Contracts;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private.UpdateInfo
{
    internal class TelvonexUpdateInfo
    {
        public TelvonexUpdateInfo(DateTime latestUpdate, IList<ProductVersion> productVersions)
        {
            Parameter.RequiresNotNull(productVersions, "productVersions");

            LatestUpdate = latestUpdate;
            ProductVersions = productVersions;
        }

        public DateTime LatestUpdate { get; private set; }

        public IList<ProductVersion> ProductVersions { get; private set; }
    }
}

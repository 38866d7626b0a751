/*
 * Event data carrying the list of internet sites after an update; the list must not be null,
 * though it may be empty.
 */
namespace CameraCompanion.Sites.InternetSites
{
    using System;
    using System.Collections.Generic;
    using Telvonex.Core.Contracts;

    public class InternetSitesListUpdatedEventArgs : EventArgs
    {
        public InternetSitesListUpdatedEventArgs(IEnumerable<InternetSite> internetSites)
        {
            Parameter.RequiresNotNull(internetSites);

            InternetSites = internetSites;
        }

        public IEnumerable<InternetSite> InternetSites { get; private set; }
    }
}

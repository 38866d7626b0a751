using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Sites.SwitchToSite.Private
{
    /// <summary>
    /// The fly-out that lists the other sites, filtered by a search text, for the user to switch to. The menu opens it
    /// and the workspace shows it, so both have the same one.
    /// </summary>
    [SingleInstance]
    internal class SwitchSiteFlyOutControlViewModel : ViewModelBase, ISwitchSiteFlyOutControlViewModel
    {
        private readonly ISiteService siteService;
        private List<SwitchableSiteViewModel> otherSites = new List<SwitchableSiteViewModel>();
        private TaskCompletionSource<Site> siteToSwitchTo;

        public SwitchSiteFlyOutControlViewModel(ISiteService siteService)
        {
            this.siteService = siteService;
            SwitchableSites = otherSites;
        }

        /// <summary>
        /// Gets or sets whether the fly-out is open. Closing it ends <see cref="OpenFlyOutAsync"/> with the selected site.
        /// </summary>
        public bool IsFlyOutOpen
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                if (!value)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Gets the sites other than the current one whose names hold the search text, by name.
        /// </summary>
        public IEnumerable<SwitchableSiteViewModel> SwitchableSites
        {
            get { return Get<IEnumerable<SwitchableSiteViewModel>>(); }
            private set { Set(value); }
        }

        public string SearchText
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                Filter();
            }
        }

        /// <summary>
        /// Gets or sets the selected site, the one switched to when the fly-out closes.
        /// </summary>
        public SwitchableSiteViewModel CurrentSite
        {
            get { return Get<SwitchableSiteViewModel>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Opens the fly-out with the other sites and no site selected.
        /// </summary>
        /// <returns>The site selected when the fly-out closes; null when none is.</returns>
        public Task<Site> OpenFlyOutAsync()
        {
            if (siteToSwitchTo != null)
            {
                return siteToSwitchTo.Task;
            }

            Log.Info("ControlEvent - Open switch site fly-out");
            siteToSwitchTo = new TaskCompletionSource<Site>(TaskCreationOptions.RunContinuationsAsynchronously);
            var currentSite = siteService.CurrentSite;
            otherSites = siteService.Sites
                .Where(site => currentSite == null || site.Id != currentSite.Id)
                .OrderBy(site => site.Name, StringComparer.CurrentCulture)
                .Select(site => new SwitchableSiteViewModel(site))
                .ToList();
            CurrentSite = null;
            SearchText = string.Empty;
            IsFlyOutOpen = true;
            return siteToSwitchTo.Task;
        }

        public void SelectNextSite()
        {
            var sites = SwitchableSites.ToList();
            if (sites.Count == 0)
            {
                return;
            }

            var index = sites.IndexOf(CurrentSite);
            CurrentSite = sites[Math.Min(index + 1, sites.Count - 1)];
        }

        public void SelectPreviousSite()
        {
            var sites = SwitchableSites.ToList();
            if (sites.Count == 0)
            {
                return;
            }

            var index = sites.IndexOf(CurrentSite);
            CurrentSite = sites[index < 0 ? sites.Count - 1 : Math.Max(index - 1, 0)];
        }

        private void Filter()
        {
            var searchText = SearchText ?? string.Empty;
            var sites = otherSites
                .Where(site => CultureInfo.CurrentCulture.CompareInfo.IndexOf(site.Name, searchText, CompareOptions.IgnoreCase) >= 0)
                .ToList();
            SwitchableSites = sites;
            if (!sites.Contains(CurrentSite))
            {
                CurrentSite = null;
            }
        }

        private void Close()
        {
            var pending = siteToSwitchTo;
            siteToSwitchTo = null;
            if (pending == null)
            {
                return;
            }

            var site = CurrentSite == null ? null : CurrentSite.Site;
            if (site != null)
            {
                Log.Info("ControlEvent - Switch to site {0}", site.Name);
            }

            pending.SetResult(site);
        }
    }
}

/*
 * Site-switching fly-out contract with a searchable list of sites and a current one. Opening it
 * asynchronously yields a site, and the next and previous methods move the selection.
 */
using Services.Components.Sites;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Components.Workspace
{
    public interface ISwitchSiteFlyOutControlViewModel
    {
        bool IsFlyOutOpen { get; set; }
        
        IEnumerable<SwitchableSiteViewModel> SwitchableSites { get; }
        string SearchText { get; set; }
        SwitchableSiteViewModel CurrentSite { get; set; }

        Task<Site> OpenFlyOutAsync();
        void SelectNextSite();
        void SelectPreviousSite();
    }
}

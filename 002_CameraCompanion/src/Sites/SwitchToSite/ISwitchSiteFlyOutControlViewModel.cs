/*
 * Declares a fly-out view model with an open flag, a searchable list of switchable sites, a
 * current selection, and stepping to the next or previous site.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.SwitchToSite
{
    /// <summary>
    /// With no access modifier, this interface is internal to its assembly.
    /// </summary>
    interface ISwitchSiteFlyOutControlViewModel
    {
        bool IsFlyOutOpen { get; set; }

        IEnumerable<SwitchableSiteViewModel> SwitchableSites { get; }
        string SearchText { get; set; }
        SwitchableSiteViewModel CurrentSite { get; set; }

        /// <summary>
        /// Completes with a Site rather than a SwitchableSiteViewModel, so the caller awaits a
        /// model object, not the item bound to the list.
        /// </summary>
        Task<Site> OpenFlyOutAsync();
        void SelectNextSite();

        void SelectPreviousSite();

    }
}

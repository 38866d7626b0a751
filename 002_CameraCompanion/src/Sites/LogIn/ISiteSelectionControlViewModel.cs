using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.UI.Mvvm;
using CameraCompanion.Sites.LogIn.Private;

namespace CameraCompanion.Sites.LogIn
{
    // This view can only be instatiated with the LogInView object. The reason is that the only way to get a new
    // site from another view (siteEditingView for exampel) is to edit in the exsisting site settings view. After new initial 
    // site has been added, a SiteSelectionControl is shown. At this time it will not update the site list automatically, so
    // the returned Site will not be visible after user logs in. The solution is to force a sync. from the log in view
    // and then show this control
    internal interface ISiteSelectionControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        ObservableCollection<SiteViewModel> Sites { get; }
        SiteViewModel CurrentSite { get; set; }
        /// <summary>
        /// This property and SiteComboBoxVisibility switch between showing a single site and
        /// showing a site combo box.
        /// </summary>
        Visibility SingleSiteVisibility { get; }
        Visibility SiteComboBoxVisibility { get; }
        /// <summary>
        /// Call this after the forced sync from the log in view. Sites does not refresh itself
        /// automatically.
        /// </summary>
        Task RefreshSitesFromServiceAsync();
    }
}

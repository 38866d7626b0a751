/*
 * Sites configuration page: supplies its title, tooltip and help id, and exposes the
 * access-control view model it receives from its constructor for display.
 */
namespace CameraCompanion.Configuration.Private.Sites
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Properties;
    using CameraCompanion.Sites.Access.Workspace;
    using Common.Help;

    internal class SiteControlViewModel : ViewModelBase, ISiteControlViewModel
    {
        public SiteControlViewModel(IConfigurationAccessControlViewModel configurationAccessControlViewModel)
        {
            this.ConfigurationAccessControlViewModel = configurationAccessControlViewModel;
        }

        public string Title => Resources.SiteControlViewModel_Title;

        public string ToolTip => Resources.SiteControlViewModel_ToolTip;

        /// <summary>
        /// Set only in the constructor, so the page keeps the same access-control view model
        /// throughout its life.
        /// </summary>
        public IConfigurationAccessControlViewModel ConfigurationAccessControlViewModel { get; private set; }

        public HelpId HelpId => HelpId.SitesConfiguration;
    }
}

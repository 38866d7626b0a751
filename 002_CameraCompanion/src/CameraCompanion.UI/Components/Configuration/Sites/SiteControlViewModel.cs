/*
 * Groups the view models of the site configuration page: name, user access, export, configuration
 * access and configuration sheet. Each is received through the constructor and exposed as a
 * property for binding, alongside a title and tooltip from resources and the Site help topic.
 */
using CameraCompanion.Components.Configuration.Sites.ConfigurationSheet;
using CameraCompanion.Components.Configuration.Sites.Export;
using CameraCompanion.Components.Configuration.Sites.Name;
using CameraCompanion.Components.Configuration.Sites.UserAccess;
using CameraCompanion.Sites.Access.Workspace;
using Common.Help;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Sites
{
    public class SiteControlViewModel : ViewModelBase, ISiteControlViewModel
    {
        /// <summary>
        /// All five children are injected ready-made; this class only holds them and does not call
        /// into them.
        /// </summary>
        public SiteControlViewModel(
            INameControlViewModel nameControlViewModel,
            IUserAccessControlViewModel userAccessControlViewModel,
            ISiteExportViewModel exportViewModel,
            IConfigurationAccessControlViewModel configurationAccessControlViewModel,
            IConfigurationSheetControlViewModel configurationSheetControlViewModel)
        {
            NameControlViewModel = nameControlViewModel;
            UserAccessControlViewModel = userAccessControlViewModel;
            ExportControlViewModel = exportViewModel;
            ConfigurationAccessControlViewModel = configurationAccessControlViewModel;
            ConfigurationSheetControlViewModel = configurationSheetControlViewModel;
        }

        /// <summary>
        /// Title and ToolTip are read from the resources on each get rather than stored.
        /// </summary>
        public string Title
        {
            get { return Properties.Resources.SiteControlViewModel_Title; }
        }

        public string ToolTip
        {
            get { return Properties.Resources.SiteControlViewModel_ToolTip; }
        }

        /// <summary>
        /// The setters are private and only the constructor assigns them, so these references do
        /// not change after construction.
        /// </summary>
        public INameControlViewModel NameControlViewModel { get; private set; }

        public IUserAccessControlViewModel UserAccessControlViewModel { get; private set; }

        public ISiteExportViewModel ExportControlViewModel { get; private set; }

        public IConfigurationSheetControlViewModel ConfigurationSheetControlViewModel { get; private set; }

        public IConfigurationAccessControlViewModel ConfigurationAccessControlViewModel { get; private set; }

        public HelpId HelpId { get { return HelpId.Site; } }
    }
}

using CameraCompanion.Components.Configuration.Sites.ConfigurationSheet;
using CameraCompanion.Components.Configuration.Sites.Export;
using CameraCompanion.Components.Configuration.Sites.Name;
using CameraCompanion.Components.Configuration.Sites.UserAccess;
using CameraCompanion.Sites.Access.Workspace;

namespace CameraCompanion.Components.Configuration.Sites
{
    /// <summary>
    /// The model for the sites control.
    /// </summary>
    public interface ISiteControlViewModel : IConfigurationItem
    {
        /// <summary>
        /// Gets the main model for the name part of the sites control.
        /// </summary>
        INameControlViewModel NameControlViewModel { get; }

        /// <summary>
        /// Gets the main model for the user access part of the sites control.
        /// </summary>
        IUserAccessControlViewModel UserAccessControlViewModel { get; }

        /// <summary>
        /// Gets the main model for the export part of the sites control.
        /// </summary>
        ISiteExportViewModel ExportControlViewModel { get; }

        /// <summary>
        /// Gets the main model for the workspace access control.
        /// </summary>
        IConfigurationAccessControlViewModel ConfigurationAccessControlViewModel { get; }

        /// <summary>
        /// Gets the main model for the configuration control.
        /// </summary>
        IConfigurationSheetControlViewModel ConfigurationSheetControlViewModel { get; }

        /// <summary>
        /// Gets the displayed title for this view model.
        /// </summary>
        string Title { get; }
    }
}

using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using Common.Help;

namespace CameraCompanion.Configuration.Private.RemoteAccess
{
    /// <summary>
    /// View model for the remote access configuration item
    /// </summary>
    internal class RemoteAccessControlViewModel : ViewModelBase, IRemoteAccessControlViewModel
    {
        #region Public Properties

        /// <summary>
        /// Gets the title
        /// </summary>
        public string Title => Resources.RemoteAccessControl_Title;

        /// <summary>
        /// Gets the ToolTip
        /// </summary>
        public string ToolTip => Resources.RemoteAccessControl_ToolTip;

        /// <summary>
        /// Selects the help topic for this item; unlike Title and ToolTip, it is a fixed id rather
        /// than a localized resource string.
        /// </summary>
        public HelpId HelpId => HelpId.RemoteAccess;

        #endregion
    }
}

using System.ComponentModel;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    /// <summary>
    /// The model for the user access control.
    /// </summary>
    public interface IUserAccessControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets whether to show the progress bar or not.
        /// </summary>
        bool IsShowingAccountProgress { get; }

        /// <summary>
        /// Gets whether the operator account is enabled or not.
        /// </summary>
        bool IsOperatorAccountEnabled { get; }

        /// <summary>
        /// Gets whether any of the operator accounts are missing or not.
        /// </summary>
        bool IsAnyOperatorAccountMissing { get; }

        /// <summary>
        /// Gets whether the viewer account is enabled or not.
        /// </summary>
        bool IsViewerAccountEnabled { get; }

        /// <summary>
        /// Gets whether any of the viewer accounts are missing or not.
        /// </summary>
        bool IsAnyViewerAccountMissing { get; }

        /// <summary>
        /// Gets a command to edit the administrator account.
        /// </summary>
        ICommand EditAdminCommand { get; }

        /// <summary>
        /// Gets a command to enable operator accounts.
        /// </summary>
        ICommand EnableOperatorCommand { get; }

        /// <summary>
        /// Gets a command to enable viewer accounts.
        /// </summary>
        ICommand EnableViewerCommand { get; }

        /// <summary>
        /// Gets a command to disable operator accounts.
        /// </summary>
        ICommand DisableOperatorCommand { get; }

        /// <summary>
        /// Gets a command to disable viewer accounts.
        /// </summary>
        ICommand DisableViewerCommand { get; }

        /// <summary>
        /// Gets a command to edit operator accounts.
        /// </summary>
        ICommand EditOperatorCommand { get; }

        /// <summary>
        /// Gets a command to edit viewer accounts.
        /// </summary>
        ICommand EditViewerCommand { get; }
    }
}

using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.InternetAccess
{
    /// <summary>
    /// The model for the internet access control.
    /// </summary>
    public interface IInternetAccessControlViewModel : IViewModelBase, INotifyPropertyChanged, IConfigurationItem
    {
        /// <summary>
        /// Gets a command to refresh all cameras.
        /// </summary>
        RelayCommandAsync RefreshAllItemsCommand { get; }

        /// <summary>
        /// Gets a command to set the same password if the camera to use Remote Access.
        /// </summary>
        ICommand SetPasswordCommand { get; }

        /// <summary>
        /// Gets a command to disable all items.
        /// </summary>
        ICommand DisableAllItemsCommand { get; }

        /// <summary>
        /// Gets a command to enable all items.
        /// </summary>
        ICommand EnableAllItemsCommand { get; }

        /// <summary>
        /// Gets a command to retry the site upload.
        /// </summary>
        RelayCommandAsync RetrySiteUploadCommand { get; }

        /// <summary>
        /// Gets a command to sign in to use Remote Access.
        /// </summary>
        RelayCommandAsync SignInCommand { get; }

        /// <summary>
        /// Gets the visibility of the password warning.
        /// </summary>
        Visibility PasswordWarningVisibility { get; }

        /// <summary>
        /// Gets the displayed title for this view model.
        /// </summary>
        string Title { get; }
    }
}

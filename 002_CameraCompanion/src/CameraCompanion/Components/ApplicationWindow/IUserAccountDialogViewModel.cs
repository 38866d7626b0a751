using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.ApplicationWindow
{
    /// <summary>
    /// The model for the view part of the dialog displaying the current user account.
    /// </summary>
    public interface IUserAccountDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a command to sign out of the current account.
        /// </summary>
        ICommand SignOutCommand { get; }

        /// <summary>
        /// Gets whether to show the progress bar.
        /// </summary>
        Visibility ProgressVisibility { get; }

        /// <summary>
        /// Gets whether to display the account information.
        /// </summary>
        Visibility UserAccountVisibility { get; }

        /// <summary>
        /// Gets the email address that the user is logged in with.
        /// </summary>
        string Email { get; }

        /// <summary>
        /// Gets the name associated with the logged in email address.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets whether to show the name. This may be configured in settings.
        /// </summary>
        Visibility NameVisibility { get; }
    }
}

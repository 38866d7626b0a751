using System.ComponentModel;
using System.Windows;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    /// <summary>
    /// The model for the dialog used for editing the administrator account.
    /// </summary>
    public interface IAdminAccountDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether user has chosen to set a new password.
        /// </summary>
        bool IsUsingPassword { get; set; }

        /// <summary>
        /// Gets or sets the user inputted current password. Used only if the admin account already has a password.
        /// </summary>
        string CurrentPassword { get; set; }

        /// <summary>
        /// Gets or sets the user inputted new password.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Used for confirming that the user enter the correct password.
        /// </summary>
        string ConfirmPassword { get; set; }

        /// <summary>
        /// Gets or sets the visibility of the 'Current Password' label and text box.
        /// </summary>
        Visibility CurrentPasswordVisibility { get; set; }       
    }
}

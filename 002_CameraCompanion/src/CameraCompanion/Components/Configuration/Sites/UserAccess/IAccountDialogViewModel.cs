using System.ComponentModel;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Sites.UserAccess
{
    /// <summary>
    /// Describes the types of accounts used in connection with workspaces.
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// Can start streaming and control PTZ.
        /// </summary>
        Operator,
        /// <summary>
        /// Can only start streaming.
        /// </summary>
        Viewer
    }

    /// <summary>
    /// The model for the dialog used for managing workspace accounts.
    /// </summary>
    public interface IAccountDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a description of the account type used for the dialog title.
        /// </summary>
        string DialogTitle { get; }

        /// <summary>
        /// Gets a string containing information about the account to be created.
        /// </summary>
        string InformationText { get; } 

         /// <summary>
        /// Gets or sets a value indicating whether user choses to set password or not.
        /// </summary>
        bool IsUsingPassword { get; set; }

        /// <summary>
        /// Gets or sets the password of the account being added.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Used for confirming that the user entered the correct password.
        /// </summary>
        string ConfirmPassword { get; set; }

        /// <summary>
        /// Gets or sets whether the account being added is allowed controlling PTZ.
        /// </summary>
        bool CanUsePtz { get; set; }

        /// <summary>
        /// Gets the type of account being edited.
        /// </summary>
        AccountType AccountType { get; }
    }
}

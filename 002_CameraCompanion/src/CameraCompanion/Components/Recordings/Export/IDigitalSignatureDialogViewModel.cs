using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Recordings.Export
{
    /// <summary>
    /// Defines the interface for the DigitalSignatureDialogViewModel class.
    /// </summary>
    public interface IDigitalSignatureDialogViewModel : IDialogViewModelBase
    {
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Gets or sets the confirm password.
        /// </summary>
        string ConfirmPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sign with password selected.
        /// </summary>
        bool IsSignWithPasswordSelected { get; set; }
    }
}

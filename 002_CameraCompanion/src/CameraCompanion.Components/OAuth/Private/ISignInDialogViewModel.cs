using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.OAuth.Private
{
    /// <summary>
    /// View model used to communicate between SignInDialog and SignInDialogViewModel.
    /// </summary>
    internal interface ISignInDialogViewModel : IDialogViewModelBase
    {
        /// <summary>
        /// Gets the view model which is displayed in windows browser control.
        /// </summary>
        ISignInViewModel SignInViewModel { get; }
    }
}

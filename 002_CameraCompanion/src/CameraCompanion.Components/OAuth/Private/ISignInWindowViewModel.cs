using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.OAuth.Private
{
    /// <summary>
    /// View model used to communicate between SignInWindow and SignInWindowViewModel.
    /// </summary>
    internal interface ISignInWindowViewModel : IWindowViewModelBase
    {
        /// <summary>
        /// Gets the view model which is displayed in windows browser control.
        /// </summary>
        ISignInViewModel SignInViewModel { get; }
    }
}

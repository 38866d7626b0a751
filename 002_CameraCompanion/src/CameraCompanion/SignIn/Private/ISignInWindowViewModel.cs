/*
 * Window view model that wraps the sign-in view model, with change notification.
 */
namespace CameraCompanion.SignIn.Private
{
    using System.ComponentModel;

    using Telvonex.UI.Mvvm;

    internal interface ISignInWindowViewModel : IWindowViewModelBase, INotifyPropertyChanged
    {
        ISignInViewModel SignInViewModel { get; }
    }
}

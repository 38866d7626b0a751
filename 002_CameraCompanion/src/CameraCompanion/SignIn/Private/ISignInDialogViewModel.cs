/*
 * Dialog view model that wraps the sign-in view model, with change notification.
 */
namespace CameraCompanion.SignIn.Private
{
    using System.ComponentModel;

    using Telvonex.UI.Mvvm;

    internal interface ISignInDialogViewModel : IDialogViewModelBase, INotifyPropertyChanged
    {
        ISignInViewModel SignInViewModel { get; }
    }
}

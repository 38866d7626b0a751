/*
 * View model of the account dialog: a sign-out command, the e-mail and name, and visibility for
 * progress, the account section and the name line.
 */
namespace CameraCompanion.SignIn.UserAccount
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.UI.Mvvm;

    internal interface IUserAccountDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        ICommand SignOutCommand { get; }
        Visibility ProgressVisibility { get; }
        Visibility UserAccountVisibility { get; }
        string Email { get; }
        string Name { get; }
        Visibility NameVisibility { get; }
    }
}

/*
 * Dialog for an operator or viewer account: title and information text, and a password toggle with
 * password and confirmation. It also holds the PTZ permission and the fixed AccountType.
 */
namespace CameraCompanion.Sites.Access.User.Private
{
    using Telvonex.UI.Mvvm;

    internal interface IAccountDialogViewModel : IExtendedDialogViewModelBase
    {
        string DialogTitle { get; }
        string InformationText { get; }
        bool IsUsingPassword { get; set; }
        string Password { get; set; }
        string ConfirmPassword { get; set; }
        bool CanUsePtz { get; set; }
        AccountType AccountType { get; }
    }
}

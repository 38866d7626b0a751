/*
 * Admin account dialog: a password toggle, the current, new and confirmation password fields, and
 * a settable visibility for the current password field.
 */
namespace CameraCompanion.Sites.Access.User.Private
{
    using System.Windows;

    using Telvonex.UI.Mvvm;

    internal interface IAdminAccountDialogViewModel : IExtendedDialogViewModelBase
    {
        bool IsUsingPassword { get; set; }
        string CurrentPassword { get; set; }
        string Password { get; set; }
        string ConfirmPassword { get; set; }
        Visibility CurrentPasswordVisibility { get; set; }
    }
}

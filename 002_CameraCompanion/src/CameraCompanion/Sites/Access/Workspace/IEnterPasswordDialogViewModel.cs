/*
 * Password entry dialog: the entered text and the visibility of a message line.
 */
namespace CameraCompanion.Sites.Access.Workspace
{
    using System.Windows;

    using Telvonex.UI.Mvvm;

    internal interface IEnterPasswordDialogViewModel : IExtendedDialogViewModelBase
    {
        Visibility MessageVisibility { get; }
        string EnteredPassword { get; set; }
    }
}

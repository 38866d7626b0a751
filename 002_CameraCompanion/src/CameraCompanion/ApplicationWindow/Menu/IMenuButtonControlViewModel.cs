/*
 * Menu button view model with a help command and hooks its owner sets: a sign-in test, a sign-in
 * page action and the current content.
 */
using System;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.ApplicationWindow;

namespace CameraCompanion.ApplicationWindow.Menu
{
    public interface IMenuButtonControlViewModel : IViewModelBase
    {
        ICommand ShowHelpCommand { get; }

        Func<bool> IsInSignIn { get; set; }

        Action ShowSignInPageAction { get; set; }

        IMainWindowContent CurrentContent { get; set; }
    }
}

using System;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.OAuth.Private
{
    /// <summary>
    /// Sign-in page state shared by ISignInDialogViewModel and ISignInWindowViewModel, which both
    /// expose it as SignInViewModel. The three commands are bound to the embedded browser's
    /// navigation events, and Address is what that browser control opens.
    /// </summary>
    internal interface ISignInViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets or sets the address which will be opened in embedded browser control.
        /// </summary>
        Uri Address { get; set; }
        /// <summary>
        /// Gets the header text displayed on sign in page.
        /// </summary>
        string HeaderText { get; }
        /// <summary>
        /// Gets the progress visibility.
        /// </summary>
        Visibility ProgressVisibility { get; }
        /// <summary>
        /// Gets the sign in page browser visibility.
        /// </summary>
        Visibility BrowserVisibility { get; }
        /// <summary>
        /// Gets the event command which is triggered when navigation to some site begins.
        /// </summary>
        ICommand NavigatingCommand { get; }
        /// <summary>
        /// Gets the error command that is triggered when error is occurred while navigating to some site.
        /// </summary>
        ICommand ErrorNavigatingCommand { get; }
        /// <summary>
        /// Gets the event command which is triggered when information about site which browser is trying to load has been received.
        /// </summary>
        ICommand LoadCompletedCommand { get; }
    }
}

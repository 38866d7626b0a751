/*
 * Drives a browser-based sign-in view: a settable address, header text, and visibility of the
 * progress indicator and the browser. It has commands for the start of navigation, a navigation
 * error and load completion.
 */
namespace CameraCompanion.SignIn.Private
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.UI.Mvvm;

    internal interface ISignInViewModel : IViewModelBase, INotifyPropertyChanged
    {
        Uri Address { get; set; }
        string HeaderText { get; }
        Visibility ProgressVisibility { get; }
        Visibility BrowserVisibility { get; }
        ICommand NavigatingCommand { get; }
        ICommand ErrorNavigatingCommand { get; }
        ICommand LoadCompletedCommand { get; }
    }
}

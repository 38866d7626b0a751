/*
 * Describes the help menu's view model: commands for sign-in, help, feedback, system report,
 * update check, contact details, about and log-out, plus visibility and text values for binding.
 * MainWindowViewModel creates it with a callback that yields the current help id, pushes every new
 * window content into CurrentContent, and forwards its own ShowSignInPageAction straight through
 * to this object.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.ApplicationWindow;

namespace CameraCompanion.Components.ApplicationWindow
{
    public interface IHelpButtonControlViewModel :IViewModelBase
    {
        RelayCommandAsync TelvonexSignInCommand { get; }
        ICommand ShowHelpCommand { get; }
        RelayCommandAsync ShowFeedbackCommand { get; }
        RelayCommandAsync GenerateSystemReportCommand { get; }
        RelayCommandAsync CheckForUpdateCommand { get; }
        ICommand ShowContactInformationCommand { get; }
        ICommand ShowAboutCommand { get; }
        ICommand LogOutCommand { get; }

        /// <summary>
        /// Settable hooks, so the host decides whether sign-in is showing and how the sign-in page
        /// is opened.
        /// </summary>
        Func<bool> IsInSignIn { get; set; }
        Action ShowSignInPageAction { get; set; }
        IAboutDialogViewModel AboutDialogViewModel { get; }

        Visibility ContactInformationVisibility { get; }
        Visibility LogOutVisibility { get; }
        Visibility SwitchSiteVisibility { get; }
        Visibility SignInSolmeBexVisibility { get; }

        string LogOutHeader { get; }
        string SignInStatusText { get; }

        IMainWindowContent CurrentContent { get; set; }
    }
}

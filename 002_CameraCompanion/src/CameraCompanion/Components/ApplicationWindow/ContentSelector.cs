/*
 * Switches the main window between an initialization page, sign-in, get-started, log-in, the setup
 * wizard and the workspace. The constructor builds most page view models once through their
 * providers and hands each one delegates to the private Show methods, so pages can move to other
 * pages without holding the window. The wizard is the exception: a new one is built on every
 * visit. The main window and the sign-out service receive the sign-in navigation, plus queries
 * that test the type of the window's current content. InitialContent starts as the initialization
 * page, whose single callback leads to sign-in.
 */
using System;
using Telvonex.Core.Logging;

namespace CameraCompanion.Components.ApplicationWindow
{
    public class ContentSelector : IContentSelector
    {
        private readonly IMainWindowViewModel mainWindow;
        private readonly OAuth.ISignInControlViewModel signInControl;
        private readonly LogIn.ILogInControlViewModel logInControl;
        private readonly LogIn.IGetStartedControlViewModel getStartedControl;
        /// <summary>
        /// Kept as a field, unlike the other providers, because ShowWizard calls it each time the
        /// wizard is shown.
        /// </summary>
        private readonly Func<SetupWizard.WizardExecuteActions, SetupWizard.IWizardControlViewModel> wizardControlProvider;
        private readonly Workspace.IWorkspaceContainerControlViewModel workspaceContainerControl;

        public ContentSelector(IMainWindowViewModel mainWindow,
            Func<LogIn.LogInExecuteActions, LogIn.ILogInControlViewModel> logOInControlProvider,
            Func<SetupWizard.WizardExecuteActions, SetupWizard.IWizardControlViewModel> wizardControlProvider,
            Func<LogIn.GetStartedExecuteActions, LogIn.IGetStartedControlViewModel> getStartedControlProvider,
            Func<Action, Startup.IInitializeControlViewModel> initializeControlProvider,
            Func<OAuth.SignInExecuteActions, OAuth.ISignInControlViewModel> signInControlProviders,
            Workspace.IWorkspaceContainerControlViewModel workspaceContainerControl,
            OAuth.ISignOutService signOutService)
        {
            this.mainWindow = mainWindow;
            this.wizardControlProvider = wizardControlProvider;
            this.workspaceContainerControl = workspaceContainerControl;

            // Each page gets only the navigation targets it may move to. The delegates are bound
            // to this selector's instance methods, and every page here is created before any is
            // shown.
            logInControl = logOInControlProvider(new LogIn.LogInExecuteActions(ShowWizard, ShowLiveViewWorkspace, ShowGetStartedPage, ShowSignInPage));
            getStartedControl = getStartedControlProvider(new LogIn.GetStartedExecuteActions(ShowWizard, ShowSignInPage));
            var initializeControl = initializeControlProvider(ShowSignInPage);
            signInControl = signInControlProviders(new OAuth.SignInExecuteActions(ShowGetStartedPage, ShowLogIn));

            // These hooks let the window and its help button reach sign-in state without a
            // reference to the selector.
            mainWindow.ShowSignInPageAction = ShowSignInPage;
            mainWindow.HelpButtonControlViewModel.IsInSignIn = () => IsInSignIn;
            signOutService.ShowSignInPageAction = ShowSignInPage;
            // Passed as a lambda so the sign-out service reads the current content at call time,
            // not its value during construction.
            signOutService.IsInWizard = () => IsInWizard;

            // Only assigned here; this method does not place it in the window, so whoever reads
            // InitialContent decides when to show it.
            InitialContent = initializeControl;
        }

        public IMainWindowContent InitialContent { get; private set; }

        private bool IsInWizard
        {
            get
            {
                // A type test on whatever content is shown right now; it is false during the
                // initialization, log-in and workspace pages.
                return mainWindow.CurrentContent is SetupWizard.IWizardControlViewModel;
            }
        }

        private bool IsInSignIn
        {
            get
            {
                return mainWindow.CurrentContent is OAuth.ISignInControlViewModel;
            }
        }

        public void ShowLogIn()
        {
            Log.Info("Show log in");
            mainWindow.CurrentContent = logInControl;
        }

        private void ShowSignInPage()
        {
            Log.Info("Show sign in page");
            mainWindow.CurrentContent = signInControl;
        }

        private void ShowGetStartedPage()
        {
            Log.Info("Show get started page");
            mainWindow.CurrentContent = getStartedControl;
        }

        private void ShowWizard()
        {
            Log.Info("Show wizard");
            // A fresh wizard view model is requested on every call, so leaving the wizard and
            // coming back does not reuse the earlier instance.
            mainWindow.CurrentContent = wizardControlProvider(new SetupWizard.WizardExecuteActions(ShowSignInPage, ShowLiveViewWorkspace));
        }

        private void ShowLiveViewWorkspace()
        {
            Log.Info("Show workspace with live view workspace selected");
            // The live view tab is selected before the container becomes current content, so the
            // workspace appears already on that tab.
            workspaceContainerControl.CurrentWorkspace = workspaceContainerControl.NavigationControlViewModel.LiveView;
            mainWindow.CurrentContent = workspaceContainerControl;
        }
    }
}

/*
 * Decides which view model the main window shows during start-up, sign-in, setup and normal use.
 * The constructor builds the log-in, get-started and sign-in view models once. Each gets a set of
 * callbacks to this object's Show methods, so those screens navigate by calling back here. The
 * wizard is instead requested from its provider on every ShowWizard call. Every Show method only
 * replaces mainWindow.CurrentContent, and IsInWizard and IsInSignIn read that same property, so
 * the main window's current content is the single shared navigation state.
 */
namespace CameraCompanion.ApplicationWindow.Private
{
    using System;
    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;
    using CameraCompanion.Components.Workspace;
    using CameraCompanion.LogIn;
    using CameraCompanion.SetupWizard;
    using CameraCompanion.SignIn;
    using CameraCompanion.Components.ApplicationWindow;
    using CameraCompanion.Components.Startup;

    [SingleInstance]
    internal class ContentSelector : IContentSelector
    {
        private readonly IMainWindowViewModel mainWindow;
        private readonly ISignInControlViewModel signInControl;
        private readonly ILogInControlViewModel logInControl;
        private readonly IGetStartedControlViewModel getStartedControl;
        /// <summary>
        /// Kept as a provider rather than resolved once, because ShowWizard asks it for a wizard
        /// view model on each call.
        /// </summary>
        private readonly Func<WizardExecuteActions, IWizardControlViewModel> wizardControlProvider;
        private readonly IWorkspaceContainerControlViewModel workspaceContainerControl;

        public ContentSelector(
            IMainWindowViewModel mainWindow,
            Func<LogInExecuteActions, ILogInControlViewModel> logInControlProvider,
            Func<WizardExecuteActions, IWizardControlViewModel> wizardControlProvider,
            Func<GetStartedExecuteActions, IGetStartedControlViewModel> getStartedControlProvider,
            Func<Action, IInitializeControlViewModel> initializeControlProvider,
            Func<SignInExecuteActions, ISignInControlViewModel> signInControlProviders,
            IWorkspaceContainerControlViewModel workspaceContainerControl,
            ISignOutService signOutService)
        {
            this.mainWindow = mainWindow;
            this.wizardControlProvider = wizardControlProvider;
            this.workspaceContainerControl = workspaceContainerControl;

            // From log in the user can go to the wizard, the live-view workspace, the get-started
            // page or the sign-in page.
            this.logInControl = logInControlProvider(new LogInExecuteActions(
                showWizardAction: this.ShowWizard,
                showWorkspaceAction: this.ShowLiveViewWorkspace,
                showGetStartedPage: this.ShowGetStartedPage, 
                showSignInPage: this.ShowSignInPage));

            // Get started leads either into the wizard or back to the sign-in page.
            this.getStartedControl = getStartedControlProvider(new GetStartedExecuteActions(
                this.ShowWizard,
                this.ShowSignInPage));

            // The initialize screen gets a single way out, to the sign-in page, and is kept only
            // as InitialContent, not in a field.
            var initializeControl = initializeControlProvider.Invoke(this.ShowSignInPage);

            this.signInControl = signInControlProviders.Invoke(new SignInExecuteActions(
                showGetStartedPage: this.ShowGetStartedPage,
                showLogIn: this.ShowLogIn));

            // The main window forwards this to its menu button view model, so the menu and the
            // sign-out service both return to sign-in through this selector.
            this.mainWindow.ShowSignInPageAction = this.ShowSignInPage;

            // Passed as lambdas so each check reads the current content at the time it is asked,
            // not once during construction.
            this.mainWindow.MenuButtonControlViewModel.IsInSignIn = () => this.IsInSignIn;
            
            signOutService.ShowSignInPageAction = this.ShowSignInPage;
            signOutService.IsInWizard = () => this.IsInWizard;

            // The window content is not switched here; InitialContent is only exposed so the
            // caller can show it first.
            this.InitialContent = initializeControl;
        }

        private bool IsInWizard
        {
            get { return this.mainWindow.CurrentContent is IWizardControlViewModel; }
        }


        private bool IsInSignIn
        {
            get { return this.mainWindow.CurrentContent is ISignInControlViewModel; }
        }

        public IMainWindowContent InitialContent { get; private set; }

        public void ShowLogIn()
        {
            Log.Info("Show log in");
            this.mainWindow.CurrentContent = this.logInControl;
        }

        private void ShowSignInPage()
        {
            Log.Info("Show sign in page");
            this.mainWindow.CurrentContent = this.signInControl;
        }

        private void ShowGetStartedPage()
        {
            Log.Info("Show get started page");
            this.mainWindow.CurrentContent = this.getStartedControl;
        }

        private void ShowWizard()
        {
            Log.Info("Show wizard");
            // The wizard's callbacks lead back to the sign-in page or on to the live-view
            // workspace.
            this.mainWindow.CurrentContent = this.wizardControlProvider(
                new WizardExecuteActions(
                    showSignInPage: this.ShowSignInPage,
                    showMainWindow: this.ShowLiveViewWorkspace));
        }

        private void ShowLiveViewWorkspace()
        {
            Log.Info("Show workspace with live view workspace selected");
            // The live view is selected before the container becomes the current content, so it is
            // already chosen when the window switches to it.
            this.workspaceContainerControl.CurrentWorkspace =
                this.workspaceContainerControl.NavigationControlViewModel.LiveView;
            this.mainWindow.CurrentContent = this.workspaceContainerControl;
        }
    }
}

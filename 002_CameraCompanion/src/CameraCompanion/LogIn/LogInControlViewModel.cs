/*
 * Drives the sign-in page: it keeps the password fields bound to the view, runs a log-in through
 * the log-in service, and maps the result to page state, error text or navigation. LogInStatus is
 * the central state. Each change re-raises every property notification and command requery, so the
 * visibility properties and command enablement follow it. OnLoadedAsync subscribes to site
 * changes, sets Ready, and may log in by itself when switching sites or starting in full screen
 * with a saved password. OnUnloaded cancels and unsubscribes. The one CancellationTokenSource
 * field is replaced by each log-in and is shared by Cancel, the reconnect loop and unload.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CameraCompanion.ApplicationStartup.AutoStart;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.LogIn.Private;
using CameraCompanion.Cameras;
using CameraCompanion.Controls.Messages;
using CameraCompanion.RemoteAccess;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Import;
using CameraCompanion.Sites.LogIn;
using CameraCompanion.Components.ApplicationWindow;
using CameraCompanion.Properties;
using Common.Help;
using Common.Settings;
using Telvonex.Core.Contracts;
// using Telvonex.Core.Text; (FormatUI is System.StringFormatExtensions)

namespace CameraCompanion.LogIn
{
    /// <summary>
    /// The suppression refers to the CancellationTokenSource held in logInCts.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Not needed to dispose CancellationTokenSource")]
    internal class LogInControlViewModel : ViewModelBase, ILogInControlViewModel, IMainWindowContent
    {
        /// <summary>
        /// Wait between automatic retries in PerformReconnectionAttemptsAsync: one retry every 15
        /// seconds.
        /// </summary>
        private static readonly TimeSpan ReconnectInterval = TimeSpan.FromSeconds(15.0);


        private readonly ILogInService logInService;

        private readonly ISiteService siteService;

        private readonly ILogOutService logOutService;

        private readonly ISiteSelectionControlViewModel siteSelectionControlViewModel;

        private readonly IPasswordService passwordService;

        private readonly IViewService viewService;

        private readonly ICommandManagerService commandManagerService;

        private readonly ITimeSource timeSource;

        private readonly ICommand showGetStartedPageCommand;

        private readonly ILogInWarningDialogService logInWarningDialogService;

        private readonly IRemoteAccessUpgradeService remoteAccessUpgradeService;

        private readonly ICameraService cameraService;

        /// <summary>
        /// Read from the setting once in the constructor and cleared before the first full-screen
        /// auto log-in, so that path runs at most once per instance.
        /// </summary>
        private bool startInFullScreen;

        /// <summary>
        /// Outcome of the most recent attempt. The Password setter and UpdateStatusAfterSiteChange
        /// use it to decide whether a shown error may be dismissed.
        /// </summary>
        private LogInResult lastLogInResult;

        /// <summary>
        /// Replaced at the start of each log-in. Cancel, OnUnloaded and the reconnect loop act on
        /// whichever instance is current when they run.
        /// </summary>
        private CancellationTokenSource logInCts = new CancellationTokenSource();

        public LogInControlViewModel(LogInExecuteActions executeActions, ILogInService logInService, ISiteService siteService, Func<Action, Func<bool>, IImportSiteControlViewModel> importSiteControlViewModelProvider, IStartInFullScreenSetting startInFullScreenSetting, ILogOutService logOutService, Func<Action, ISiteSelectionControlViewModel> siteSelectionControlProvider, IPasswordService passwordService, IViewService viewService, ICommandManagerService commandManagerService, ITimeSource timeSource, ISiteLimitService siteLimitService, ILogInWarningDialogService logInWarningDialogService, IRemoteAccessUpgradeService remoteAccessUpgradeService, ICameraService cameraService)
        {
            // Both child view models receive ShowSignInPageAction as their callback, and the
            // import view model gets CanImportSite, which blocks imports while a log-in runs.
            this.logInService = logInService;
            this.siteService = siteService;
            this.logOutService = logOutService;
            this.passwordService = passwordService;
            this.viewService = viewService;
            this.commandManagerService = commandManagerService;
            this.timeSource = timeSource;
            this.logInWarningDialogService = logInWarningDialogService;
            this.remoteAccessUpgradeService = remoteAccessUpgradeService;
            this.cameraService = cameraService;
            startInFullScreen = startInFullScreenSetting.Value;
            siteSelectionControlViewModel = siteSelectionControlProvider(executeActions.ShowSignInPageAction);
            ImportSiteControlViewModel = importSiteControlViewModelProvider(executeActions.ShowSignInPageAction, CanImportSite);
            // The wizard action is handed to siteLimitService.InvokeIfSiteLimitNotReached instead
            // of running directly, and CanShowWizard disables it during a log-in.
            ShowWizardCommand = new RelayCommand(delegate
            {
                siteLimitService.InvokeIfSiteLimitNotReached(executeActions.ShowWizardAction, this);
            }, CanShowWizard);
            ShowWorkspacesCommand = new RelayCommand(executeActions.ShowWorkspacesAction);
            showGetStartedPageCommand = new RelayCommand(executeActions.ShowGetStartedPageAction);
            LogInCommand = new RelayCommandAsync(LogInAsync);
            // Cancel is enabled only while a log-in is in progress. Its predicate is re-read
            // because the LogInStatus setter invalidates command requery.
            CancelCommand = new RelayCommand(Cancel, () => LogInStatus == LogInStatus.InProgress);
        }

        public string CapsLockMessage
        {
            get
            {
                return Resources.LogIn_CapsLockMessage;
            }
        }

        public LogInStatus LogInStatus
        {
            get
            {
                return Get<LogInStatus>();
            }
            private set
            {
                // Every property is re-notified because the visibility properties and
                // IsNotInProgress derive from the status. The requery refreshes CanShowWizard,
                // CanImportSite and Cancel's predicate.
                Set(value);
                NotifyAllPropertiesChanged();
                commandManagerService.InvalidateRequerySuggested();
            }
        }

        public IImportSiteControlViewModel ImportSiteControlViewModel { get; private set; }

        public ICommand ShowWizardCommand { get; private set; }

        public ICommand ShowWorkspacesCommand { get; private set; }

        public RelayCommandAsync LogInCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string Password
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);
                // Editing the password clears only a wrong-password error back to Ready; for
                // example, typing after InvalidCredentials hides the message, while a NoContact
                // error stays shown.
                if (LogInStatus == LogInStatus.ShowErrorMessage && lastLogInResult == LogInResult.InvalidCredentials)
                {
                    LogInStatus = LogInStatus.Ready;
                }
            }
        }

        public bool SavePassword
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                // Only a real change is acted on. Turning it from true to false erases the stored
                // password, so assigning an unchanged value from UpdatePassword does nothing.
                if (SavePassword != value)
                {
                    Set(value);
                    if (!value)
                    {
                        passwordService.ResetSavedPassword();
                    }
                }
            }
        }

        public string ErrorMessage
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public MessageType ErrorMessageType
        {
            get
            {
                return Get<MessageType>();
            }
            set
            {
                Set(value);
            }
        }

        public Visibility SiteSelectionVisibility
        {
            get
            {
                // Visible in Ready and ShowErrorMessage; collapsed for InProgress and any other
                // status.
                if (LogInStatus == LogInStatus.Ready || LogInStatus == LogInStatus.ShowErrorMessage)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility ProgressVisibility
        {
            get
            {
                if (LogInStatus == LogInStatus.InProgress)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public bool IsNotInProgress
        {
            get
            {
                return !(LogInStatus == LogInStatus.InProgress);
            }
        }

        public Visibility ErrorMessageVisibility
        {
            get
            {
                if (LogInStatus == LogInStatus.ShowErrorMessage)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public HelpId HelpId
        {
            get { return HelpId.LogIn; }
        }

        public string LogInButtonToolTipText
        {
            get
            {
                // With no current site the tooltip is empty; otherwise the site name is formatted
                // into the resource text.
                if (siteService.CurrentSite == null)
                {
                    return string.Empty;
                }
                
                return Resources.LogIn_LogInButtonToolTipText.FormatUI(siteService.CurrentSite.Name);
            }
        }

        public ISiteSelectionControlViewModel SiteSelectionControlViewModel
        {
            get { return siteSelectionControlViewModel; }
        }

        public override async Task OnLoadedAsync()
        {
            // The password and save flag are loaded for the current site before the status becomes
            // Ready.
            UpdatePassword();
            siteService.CurrentSiteChanged += OnCurrentSiteChanged;
            LogInStatus = LogInStatus.Ready;

            bool performAutoLogin = logOutService.SwitchingToSite != null;
            // A site switch requested at log-out is honoured only if that site still exists.
            // Otherwise a message is shown and auto log-in is skipped.
            if (performAutoLogin)
            {
                if (siteService.Sites.Any(site => site.Id == logOutService.SwitchingToSite.Id))
                {
                    siteService.CurrentSite = logOutService.SwitchingToSite;
                }
                else
                {
                    ShowSiteRemovedMessage();
                    performAutoLogin = false;
                }

                // Cleared either way, so the pending switch is used only once.
                logOutService.SwitchingToSite = null;
            }

            // Auto log-in needs a saved password. A site switch takes priority; otherwise it
            // happens on a full-screen start only if the user has never logged out.
            if (SavePassword)
            {
                if (performAutoLogin)
                {
                    Log.Info("Auto switching site since remembered password");
                    await LogInAsync().ConfigureAwait(false);
                }
                else if (startInFullScreen && !logOutService.HasLoggedOutAtLeastOnce)
                {
                    Log.Info("Auto logging in since start in full screen");
                    // Cleared before logging in, so reloading this instance does not start the
                    // full-screen auto log-in again.
                    startInFullScreen = false;
                    await LogInAsync().ConfigureAwait(false);
                    // Only this startup path starts the retry loop, which keeps running while the
                    // first attempt leaves an error shown.
                    await PerformReconnectionAttemptsAsync().ConfigureAwait(false);
                }
            }
        }

        public override void OnUnloaded()
        {
            // Cancelling the current token stops a running log-in and ends the reconnect loop.
            logInCts.Cancel();
            siteService.CurrentSiteChanged -= OnCurrentSiteChanged;
        }

        private void OnCurrentSiteChanged(object sender, EventArgs e)
        {
            // Reloads the password for the new site, refreshes bindings such as the tooltip with
            // the site name, and may clear an error.
            UpdatePassword();
            NotifyAllPropertiesChanged();
            UpdateStatusAfterSiteChange();
        }

        private void UpdatePassword()
        {
            // The default password is shown as an empty box, and LogInAsync maps an empty or
            // whitespace password back to it.
            Password = passwordService.Password == DefaultCredentials.DefaultTelvonexPassword ? string.Empty : passwordService.Password;
            SavePassword = passwordService.SavePassword;
        }

        private void UpdateStatusAfterSiteChange()
        {
            if (LogInStatus == LogInStatus.ShowErrorMessage)
            {
                // Only InvalidCredentials and NoContact errors are reset to Ready on a site
                // change. Canceled and SiteSyncFailed messages remain visible.
                if (lastLogInResult == LogInResult.InvalidCredentials || lastLogInResult == LogInResult.NoContact)
                {
                    LogInStatus = LogInStatus.Ready;
                }
            }
        }

        private async Task PerformReconnectionAttemptsAsync()
        {
            try
            {
                // Keeps retrying while an error is shown, nothing has been cancelled and the
                // password is still saved. For example, NoContact at startup leads to a 15 second
                // wait and a retry; an Ok result leaves the status InProgress, so the loop ends.
                while (LogInStatus == LogInStatus.ShowErrorMessage && !logInCts.IsCancellationRequested && SavePassword)
                {
                    Log.Info("Started waiting for reconnect");
                    // Cancellation during the wait is handled by the catch below and ends the
                    // loop.
                    await timeSource.DelayAsync(ReconnectInterval, logInCts.Token).ConfigureAwait(false);

                    // Re-checked after the wait because the user may have logged in or the error
                    // may have been cleared meanwhile.
                    if (LogInStatus == LogInStatus.ShowErrorMessage)
                    {
                        Log.Info("Reconnect attempt");
                        await LogInAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Reconnect canceled");
            }
        }

        private bool CanShowWizard()
        {
            return !(LogInStatus == LogInStatus.InProgress);
        }

        private bool CanImportSite()
        {
            return !(LogInStatus == LogInStatus.InProgress);
        }

        private Task LogInAsync()
        {
            return Log.Context(async () =>
            {
                Log.Info("ControlEvent - Execute log in");
                // Calls made while a log-in runs do nothing, so the command, auto log-in and
                // retries never overlap.
                if (LogInStatus != LogInStatus.InProgress)
                {
                    LogInStatus = LogInStatus.InProgress;
                    // Password and the save flag are captured before any await so that later edits
                    // don't affect this attempt.
                    var currentPassword = Password;
                    var savePassword = SavePassword;
                    if (string.IsNullOrWhiteSpace(currentPassword))
                    {
                        // To simplify for user, accidental input of wrong password is minimized and difficulty to log in first time with defult password.
                        currentPassword = DefaultCredentials.DefaultTelvonexPassword;
                    }

                    // The previous token is cancelled and a fresh one created, so Cancel affects
                    // only this attempt.
                    logInCts.Cancel();
                    logInCts = new CancellationTokenSource();

                    var result = await logInService.LogInAsync(currentPassword, savePassword, logInCts.Token).ConfigureAwait(false);
                    if (result == LogInResult.Ok)
                    {
                        // The remote access upgrade runs with CancellationToken.None, so Cancel
                        // does not interrupt it once log-in succeeded.
                        var raResult = await remoteAccessUpgradeService.UpgradeRemoteAccessAcapAsync(cameraService.Cameras, CancellationToken.None).ConfigureAwait(false);
                        if (raResult != RemoteAccessUpgradeResult.Ok)
                        {
                            // A failed upgrade lets the warning dialog decide the final result in
                            // place of Ok.
                            result = logInWarningDialogService.ShowWarningDialog(this, raResult);
                        }
                    }                    
                    await SetLogInResultAsync(result).ConfigureAwait(false);
                }
            });
        }

        private void Cancel()
        {
            logInCts.Cancel();
        }

        /// <param name="result">The log in result.</param>
        private async Task SetLogInResultAsync(LogInResult result)
        {
            // Stored first so the Password setter and site-change handler see the new outcome.
            // ErrorMessage is cleared so Ok and SiteRemoved leave no stale text.
            lastLogInResult = result;
            ErrorMessage = string.Empty;

            switch (result)
            {
                case LogInResult.Ok:
                    // The status stays InProgress while navigating to workspaces, which also ends
                    // the reconnect loop.
                    Log.Info("Logged in successfully.");
                    ShowWorkspacesCommand.Execute(null);
                    break;
                case LogInResult.SiteRemoved:
                    Log.Info("Site to log in to was removed");
                    // A removed site returns the page to Ready rather than showing an error, then
                    // refreshes the site list.
                    LogInStatus = LogInStatus.Ready;
                    ShowSiteRemovedMessage();
                    await RefreshSiteSelectionAsync().ConfigureAwait(false);
                    break;
                case LogInResult.NoContact:
                    ShowErrorMessage(Resources.LogIn_ConnectionError, MessageType.Error);
                    break;
                case LogInResult.InvalidCredentials:
                    ShowErrorMessage(Resources.LogIn_InvalidPassword, MessageType.Error);
                    break;
                case LogInResult.Canceled:
                    ShowErrorMessage(Resources.LogIn_ConnectionCanceled, MessageType.Information);
                    break;
                case LogInResult.SiteSyncFailed:
                    ShowErrorMessage(Resources.LogIn_SiteSyncFailed, MessageType.Error);
                    break;
                default:
                    // Any result value not listed above throws.
                    throw Asserter.FailException("Unknown state {0}", result);
            }
        }

        private void ShowSiteRemovedMessage()
        {
            viewService.ShowMessageBox(
                this,
                Resources.LogInControlViewModel_SiteRemovedByAnotherClient,
                Resources.LogInControlViewModel_SiteRemovedByAnotherClientTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        private async Task RefreshSiteSelectionAsync()
        {
            // With sites remaining, the selection is reloaded and the password box cleared. With
            // none left, the get-started page is shown.
            if (siteService.Sites.Any())
            {
                await siteSelectionControlViewModel.RefreshSitesFromServiceAsync().ConfigureAwait(false);
                Password = string.Empty;
            }
            else
            {
                showGetStartedPageCommand.Execute(null);
            }
        }

        private void ShowErrorMessage(string message, MessageType messageType)
        {
            Log.Info("Failed to log in, {0}", message);
            // The status is set before the text. The ErrorMessage setter then notifies every
            // property again with the text in place.
            LogInStatus = LogInStatus.ShowErrorMessage;
            ErrorMessage = message;
            ErrorMessageType = messageType;
        }
    }
}

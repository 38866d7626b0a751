/*
 * The view model behind the main window's help button menu. The constructor turns each menu entry
 * into a command that forwards to a private method, and each of those methods calls injected
 * services and shows dialogs through the view service. The visibility and text properties are
 * recomputed from service state every time they are read, and setting CurrentContent raises change
 * notifications for all of them so the bindings refresh. System report generation and update
 * checking each run a chain of steps: a user prompt, then a cancellable progress dialog, then a
 * result message. The host must assign ShowSignInPageAction and IsInSignIn before the commands or
 * SignInSolmeBexVisibility that invoke them are used.
 */
namespace CameraCompanion.Components.ApplicationWindow
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Components.ContactInformation;
    using CameraCompanion.Components.Feedback;
    using CameraCompanion.Components.Help;
    using CameraCompanion.Components.OAuth;
    using CameraCompanion.Components.Progress;
    using CameraCompanion.Components.SetupWizard;
    using CameraCompanion.Components.Workspace;
    using CameraCompanion.Properties;
    using Services.Components.Cameras;
    using Services.Components.ContactInformation;
    using Services.Components.FileSystem;
    using Services.Components.InternetAccess;
    using Services.Components.InternetAccess.OAuth;
    using Services.Components.LogInLogOut;
    using Services.Components.ProductUpdates;
    using Services.Components.Sites;
    using Services.Components.SystemReport;
    using Services.Components.UserAccess;

    /// <summary>
    /// The help button control view model class. Handles logic for the help button control.
    /// </summary>
    internal class HelpButtonControlViewModel : ViewModelBase, IHelpButtonControlViewModel
    {
        /// <summary>
        /// Prefix of the suggested report file name. OpenSaveSystemReportFileDialog passes it to
        /// GetTimestampedFileName together with a timestamp and the .zip extension.
        /// </summary>
        private const string DefaultSystemReportFilePrefix = "CameraCompanionSystemReport";
        /// <summary>
        /// Custom DateTime format for the timestamp in the suggested file name. Hyphens and an
        /// underscore stand where colons and spaces would normally go, because Windows file names
        /// cannot contain colons; a time of 14:05:09 renders as 14-05-09.
        /// </summary>
        private const string SystemReportFileDateFormat = "yyyy-MM-dd_HH-mm-ss";

        private readonly IUserAccountDialogViewModel userAccountDialogViewModel;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ISignInService signInService;
        private readonly ILogOutService logOutService;
        private readonly IContactInformationSetting contactInformationSetting;
        private readonly ICurrentUserService currentUserService;
        private readonly IProductUpdatesService productUpdatesService;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly ISiteService siteService;
        private readonly ICameraService cameraService;
        private readonly ISystemReportDirectorySetting systemReportDirectorySetting;
        private readonly ISystemReportService systemReportService;
        private readonly IProgressService progressService;
        private readonly IViewService viewService;
        /// <summary>
        /// Evaluated at each ShowHelp call rather than once at construction, so the help topic
        /// follows whatever the window shows when the button is pressed.
        /// </summary>
        private readonly Func<HelpId> currentHelpId;
        private readonly IHelpService helpService;
        /// <summary>
        /// Factory invoked every time the contact dialog opens, so each dialog gets a new view
        /// model built from a fresh snapshot of the contact information setting.
        /// </summary>
        private readonly Func<ContactInformationViewModelData, IContactInformationViewModel> contactInformationViewModelProvider;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly ISwitchSiteFlyOutControlViewModel switchSiteFlyOutControlViewModel;
        /// <summary>
        /// Held in a field because ShowFeedbackCommand exposes it through a getter only, with no
        /// setter.
        /// </summary>
        private readonly RelayCommandAsync showFeedbackCommand;
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpButtonControlViewModel" /> class.
        /// </summary>
        /// <param name="helpService">Help service to use for showing help.</param>
        /// <param name="currentHelpId">The function to get the current help id.</param>
        /// <param name="viewService">View service to use for showing dialogs.</param>
        /// <param name="progressService">Progress service to use for showing progress dialogs.</param>
        /// <param name="systemReportService">System report service to use.</param>
        /// <param name="systemReportDirectorySetting">System report directory setting to use.</param>
        /// <param name="cameraService">Camera service.</param>
        /// <param name="siteService">Site service.</param>
        /// <param name="fileSystemOperations">File system operation service to use.</param>
        /// <param name="aboutDialogViewModel">About dialog view model to use.</param>
        /// <param name="productUpdatesService">We need to check for updates.</param>
        /// <param name="currentUserService">We need to check user access.</param>
        /// <param name="contactInformationSetting">Contact information setting.</param>
        /// <param name="logOutService">Log out service.</param>
        /// <param name="signInService">Sign in service.</param>
        /// <param name="tokenCredentialsService">Account token credentials service.</param>
        /// <param name="userAccountDialogViewModel">User account dialog view model.</param>
        /// <param name="internetSiteSyncService">Internet sync service.</param>
        /// <param name="switchSiteFlyOutControlViewModel">Switch site flyout.</param>
        /// <param name="feedbackService">Feedback service.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Fix when possible.")]
        public HelpButtonControlViewModel(
            IHelpService helpService,
            Func<HelpId> currentHelpId,
            IViewService viewService,
            IProgressService progressService,
            ISystemReportService systemReportService,
            ISystemReportDirectorySetting systemReportDirectorySetting,
            ICameraService cameraService,
            ISiteService siteService,
            IFileSystemOperations fileSystemOperations,
            IAboutDialogViewModel aboutDialogViewModel,
            IProductUpdatesService productUpdatesService,
            ICurrentUserService currentUserService,
            Func<ContactInformationViewModelData, IContactInformationViewModel> contactViewModelProvider,
            IContactInformationSetting contactInformationSetting,
            ILogOutService logOutService,
            ISignInService signInService,
            ITokenCredentialsService tokenCredentialsService,
            IUserAccountDialogViewModel userAccountDialogViewModel,
            IInternetSiteSyncService internetSiteSyncService,
            ISwitchSiteFlyOutControlViewModel switchSiteFlyOutControlViewModel,
            IFeedbackService feedbackService)
        {
            // Every dependency is stored before any command is created. The command delegates read
            // these fields only when they execute, not at construction.
            this.AboutDialogViewModel = aboutDialogViewModel;
            this.helpService = helpService;
            this.currentHelpId = currentHelpId;
            this.viewService = viewService;
            this.progressService = progressService;
            this.systemReportService = systemReportService;
            this.systemReportDirectorySetting = systemReportDirectorySetting;
            this.cameraService = cameraService;
            this.siteService = siteService;
            this.fileSystemOperations = fileSystemOperations;
            this.productUpdatesService = productUpdatesService;
            this.contactInformationViewModelProvider = contactViewModelProvider;
            this.currentUserService = currentUserService;
            this.contactInformationSetting = contactInformationSetting;
            this.logOutService = logOutService;
            this.signInService = signInService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.userAccountDialogViewModel = userAccountDialogViewModel;
            this.internetSiteSyncService = internetSiteSyncService;
            this.switchSiteFlyOutControlViewModel = switchSiteFlyOutControlViewModel;

            // Async commands wrap the Task-returning methods, and RelayCommand wraps the void
            // ones. None of them except the feedback command has a can-execute predicate, so they
            // are always enabled.
            this.TelvonexSignInCommand = new RelayCommandAsync(this.SignInAndOutAsync);
            this.ShowHelpCommand = new RelayCommand(this.ShowHelp);
            this.GenerateSystemReportCommand = new RelayCommandAsync(this.GenerateSystemReportAsync);
            this.CheckForUpdateCommand = new RelayCommandAsync(this.CheckForUpdateAsync);
            this.OpenFlyOutCommand = new RelayCommandAsync(this.OpenFlyOutAsync);
            this.ShowAboutCommand = new RelayCommand(this.ShowAbout);
            this.ShowContactInformationCommand = new RelayCommand(this.ShowContactInformation);
            this.LogOutCommand = new RelayCommand(this.LogOut);
            // The can-execute predicate disables feedback in release builds. feedbackService is
            // captured by both lambdas instead of being stored in a field, and the dialog is given
            // this view model as its owner.
            this.showFeedbackCommand = new RelayCommandAsync(() => feedbackService.ShowFeedbackDialogAsync(this), () => !feedbackService.IsReleaseBuild());
        }

        /// <summary>
        /// Gets the sign in command.
        /// </summary>
        public RelayCommandAsync TelvonexSignInCommand { get; private set; }

        /// <summary>
        /// Gets the help button command.
        /// </summary>
        public ICommand ShowHelpCommand { get; private set; }

        /// <summary>
        /// Gets the feedback button command.
        /// </summary>
        public RelayCommandAsync ShowFeedbackCommand
        {
            get
            {
                return this.showFeedbackCommand;
            }
        }

        /// <summary>
        /// Gets the status system report command.
        /// </summary>
        public RelayCommandAsync GenerateSystemReportCommand { get; private set; }

        /// <summary>
        /// Gets the check for update command.
        /// </summary>
        public RelayCommandAsync CheckForUpdateCommand { get; private set; }

        /// <summary>
        /// Gets the open flyout command.
        /// </summary>
        public RelayCommandAsync OpenFlyOutCommand { get; private set; }

        /// <summary>
        /// Gets the show contact information command.
        /// </summary>
        public ICommand ShowContactInformationCommand { get; private set; }

        /// <summary>
        /// Gets the show About command.
        /// </summary>
        public ICommand ShowAboutCommand { get; private set; }

        /// <summary>
        /// Gets the log out command.
        /// </summary>
        public ICommand LogOutCommand { get; private set; }

        /// <summary>
        /// Gets or sets the control event handler method to open the sign in page of the wizard.
        /// </summary>
        public Action ShowSignInPageAction { get; set; }

        /// <summary>
        /// Gets the view model of the About dialog.
        /// </summary>
        public IAboutDialogViewModel AboutDialogViewModel { get; private set; }

        /// <inheritdoc />
        public Func<bool> IsInSignIn { get; set; }

        /// <summary>
        /// Gets or sets the current content.
        /// </summary>
        public IMainWindowContent CurrentContent
        {
            // Reads the value last stored through Set in the base class.
            get { return this.Get<IMainWindowContent>(); }
            set
            {
                this.Set(value);
                // The image visibilities depend on CurrentContent, and the other properties read
                // service state that may have changed since they were last read. For that reason
                // every property is announced as changed, not only this one.
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <inheritdoc />
        public Visibility DarkImageVisibility
        {
            get
            {
                // Wizard content gets the dark image. Any other content, including null, since the
                // type test is false for null, gets the regular image. This getter and
                // RegularImageVisibility always give opposite results, so exactly one image is
                // visible.
                var visibility = this.CurrentContent is IWizardControlViewModel
                        ? Visibility.Visible
                        : Visibility.Collapsed;

                return visibility;
            }
        }

        /// <inheritdoc />
        public Visibility RegularImageVisibility
        {
            get
            {
                var visibility = this.CurrentContent is IWizardControlViewModel
                        ? Visibility.Collapsed
                        : Visibility.Visible;

                return visibility;
            }
        }

        /// <inheritdoc />
        public Visibility ContactInformationVisibility
        {
            get
            {
                // Reads the setting on every get. The binding only sees a new value when a change
                // notification is raised, such as the one from the CurrentContent setter.
                var visibility = this.contactInformationSetting.Value.HasContactInformation
                        ? Visibility.Visible
                        : Visibility.Collapsed;

                return visibility;
            }
        }

        /// <summary>
        /// Gets the sign in sign out status text.
        /// </summary>
        public string SignInStatusText
        {
            get
            {
                // The menu text depends on token credentials, not on camera login. It can
                // therefore read "sign out" while LogOutVisibility is Collapsed, and the reverse
                // can also happen.
                if (!this.tokenCredentialsService.HasCredentials)
                {
                    return Resources.HelpButtonControlViewModel_SignIn;
                }

                return Resources.HelpButtonControlViewModel_SignOut;
            }
        }

        /// <summary>
        /// Gets the visibility of the log out action.
        /// </summary>
        public Visibility LogOutVisibility
        {
            get
            {
                // The log out entry depends only on the camera session, independent of the token
                // credentials that drive SignInStatusText.
                return this.cameraService.IsLoggedIn ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the visibility of the switch site action.
        /// </summary>
        public Visibility SwitchSiteVisibility
        {
            get
            {
                // Switching needs at least two sites. With one site the entry stays collapsed even
                // while logged in. Count() enumerates the Sites sequence on every read.
                return this.cameraService.IsLoggedIn && this.siteService.Sites.Count() > 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the visibility of the sign in account action.
        /// </summary>
        public Visibility SignInSolmeBexVisibility
        {
            get
            {
                // Calls the host-assigned delegate on every read and hides the entry while the
                // sign in flow is active.
                return this.IsInSignIn() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the header of the log out action.
        /// </summary>
        public string LogOutHeader
        {
            get
            {
                // With no current site the header becomes an empty string, so FormatUI is never
                // given a missing site name.
                if (this.siteService.CurrentSite != null)
                {
                    return Resources.HelpButtonControlViewModel_LogOut.FormatUI(this.siteService.CurrentSite.Name);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Sign in and out.
        /// </summary>
        /// <returns>Returns the awaitable task, for async control</returns>
        private async Task SignInAndOutAsync()
        {
            // Without credentials this runs the sign in flow. With credentials it opens the user
            // account dialog instead, so one menu command serves both states.
            if (!this.tokenCredentialsService.HasCredentials)
            {
                // When SignIn returns false, the method ends without syncing or navigating.
                if (this.signInService.SignIn(this, false, false))
                {
                    if (this.cameraService.IsLoggedIn)
                    {
                        // The sync runs only when a camera session already exists.
                        // CancellationToken.None means nothing here can cancel it.
                        await this.internetSiteSyncService.SynchronizeAsync(false, CancellationToken.None).ConfigureAwait(true);
                    }
                    else
                    {
                        // No cameras to log in and finish, so we need to show sign in page to inform user to select a site.
                        this.ShowSignInPageAction();
                    }
                }
            }
            else
            {
                // Shown modally with the injected account view model, which is reused each time
                // the dialog opens.
                this.viewService.ShowDialog<UserAccountDialog>(this, this.userAccountDialogViewModel);
            }
        }

        private void ShowHelp()
        {
            // Read once into a local so the logged id and the id passed to the help service are
            // guaranteed to match.
            var currentHelpId = this.currentHelpId();
            Log.Info("ControlEvent - show help id: {0}", currentHelpId);
            this.helpService.ShowHelp(this, currentHelpId);
        }

        private async Task GenerateSystemReportAsync()
        {
            Log.Info("ControlEvent - generate system report");
            // When the user declines the warning, the method returns before any file dialog or
            // work starts.
            if (!this.ShouldGenerateSystemReport())
            {
                return;
            }

            // A null path means the save dialog was cancelled, so no report is generated.
            string filePath = this.OpenSaveSystemReportFileDialog();
            if (filePath == null)
            {
                return;
            }

            // The generator task starts here, before the progress dialog opens, and the dialog
            // awaits it. The source's Cancel method is handed to the dialog so that cancelling
            // there reaches the generator through the token.
            var cancellationTokenSource = new CancellationTokenSource();
            var systemReportGeneratorTask = this.systemReportService.GenerateSystemReportAsync(filePath, cancellationTokenSource.Token, true);
            var title = Resources.SystemReport_Title;
            var message = Resources.SystemReport.FormatUI();
            var failureMessage = Resources.SystemReport_ResultText_Failed;

            // The identity lambda treats the task's boolean result as the success flag.
            // ConfigureAwait(true) resumes on the UI thread, which the following message box
            // needs.
            bool result = await this.progressService.ShowProgressDialogAsync(
                    this,
                    systemReportGeneratorTask,
                    title,
                    message,
                    failureMessage,
                    value => value,
                    null,
                    cancellationTokenSource.Cancel)
                .ConfigureAwait(true);

            // Only a true result shows the success message. A false result shows nothing further
            // from this method.
            if (result)
            {
                this.viewService.ShowMessageBox(this, Resources.SystemReport_ResultText_Success, Resources.SystemReport_Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private bool ShouldGenerateSystemReport()
        {
            // Two cases get a Yes/No warning: not logged in to cameras, and logged in without
            // Admin access. Each warning lets the user continue by answering Yes; a logged-in
            // Admin proceeds with no prompt. Regex.Unescape turns escape sequences such as \n in
            // the resource text into real characters.
            if (!this.cameraService.IsLoggedIn)
            {
                var messageBoxResult = this.viewService.ShowMessageBox(this, Regex.Unescape(Resources.SystemReport_NotLoggedInWarningText), Resources.SystemReport_Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                return messageBoxResult == MessageBoxResult.Yes;
            }
            else if (this.currentUserService.CurrentUserAccessLevel != UserAccessLevel.Admin)
            {
                var messageBoxResult = this.viewService.ShowMessageBox(this, Regex.Unescape(Resources.SystemReport_NotAdminWarningText), Resources.SystemReport_Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                return messageBoxResult == MessageBoxResult.Yes;
            }

            return true;
        }

        private string OpenSaveSystemReportFileDialog()
        {
            // A remembered folder that no longer exists is reset to the setting's default before
            // it is offered as the initial directory. The reset is also saved into the setting
            // itself.
            if (!this.fileSystemOperations.DirectoryExists(this.systemReportDirectorySetting.Value))
            {
                this.systemReportDirectorySetting.Value = this.systemReportDirectorySetting.DefaultValue;
            }

            // The suggested name uses local time from DateTime.Now, formatted with
            // SystemReportFileDateFormat.
            string fileName = this.fileSystemOperations.GetTimestampedFileName(DefaultSystemReportFilePrefix, DateTime.Now, ".zip", SystemReportFileDateFormat, false);
            var saveFileDialogSettings = new SaveFileDialogSettings
            {
                Filter = Resources.SystemReport_SaveFileFilter,
                InitialDirectory = this.systemReportDirectorySetting.Value,
                FileName = fileName
            };

            // ShowSaveFileDialog returns a nullable bool. Only true is accepted; false and null
            // are both treated as a cancel.
            var result = this.viewService.ShowSaveFileDialog(this, saveFileDialogSettings);
            if (result == true && result.HasValue)
            {
                // The dialog writes the chosen path back into the settings object's FileName. Its
                // folder is remembered, so the next report dialog opens there.
                this.systemReportDirectorySetting.Value = Path.GetDirectoryName(saveFileDialogSettings.FileName);

                return saveFileDialogSettings.FileName;
            }

            return null;
        }

        private async Task CheckForUpdateAsync()
        {
            Log.Info("ControlEvent - Checking for update");
            // ConfigureAwait(true) keeps the continuation on the UI thread, because the next step
            // shows a message box.
            var updateResult = await this.ContactUpdateServerAsync().ConfigureAwait(true);

            // Only a Yes answer, which is possible only for the new-version prompt, leads to the
            // download.
            bool downloadNewVersionRequested = this.IsDownloadNewVersionRequested(updateResult);
            if (downloadNewVersionRequested)
            {
                await this.DownloadLatestVersionAsync().ConfigureAwait(true);
            }
        }

        private async Task OpenFlyOutAsync()
        {
            // The flyout returns the site to log out of, or null when nothing was chosen; on null
            // this method does nothing.
            var logOutSite = await this.switchSiteFlyOutControlViewModel.OpenFlyOutAsync().ConfigureAwait(true);

            if (logOutSite != null)
            {
                // Logs out of the chosen site and then returns to the sign in page. This is the
                // same two-step sequence LogOut uses with a null site.
                this.logOutService.LogOut(logOutSite);
                this.ShowSignInPageAction();
            }
        }

        private void ShowContactInformation()
        {
            Log.Info("ControlEvent - show contact information box");
            // The company name, details and picture path are copied from the setting at the moment
            // the dialog opens.
            var contactInformationViewModelData = new ContactInformationViewModelData(
                this.contactInformationSetting.Value.CompanyName,
                this.contactInformationSetting.Value.ContactInformationDetails,
                this.contactInformationSetting.Value.PictureFilePath);
            var contactInformationControlViewModel = this.contactInformationViewModelProvider(contactInformationViewModelData);
            this.viewService.ShowDialog<ContactInformationDialog>(this, contactInformationControlViewModel);
        }

        private void ShowAbout()
        {
            Log.Info("ControlEvent - show about box");
            this.viewService.ShowDialog<AboutDialog>(this, this.AboutDialogViewModel);
        }

        private void LogOut()
        {
            // Passes null as the site, unlike OpenFlyOutAsync, which passes the site picked in the
            // flyout. The sign in page is shown afterwards.
            this.logOutService.LogOut(null);
            this.ShowSignInPageAction();
        }

        private async Task<UpdateResult> ContactUpdateServerAsync()
        {
            // The using block disposes the source only after the awaited progress dialog finishes,
            // so the dialog's cancel action can still call Cancel while it is open.
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                // No failure message, result mapper or following argument is given for this
                // dialog. The UpdateResult from the update check is returned as-is to
                // CheckForUpdateAsync.
                return
                    await
                        this.progressService.ShowProgressDialogAsync(
                            this,
                            this.productUpdatesService.CheckForUpdateAsync(true, cancellationTokenSource.Token),
                            Resources.CheckForUpdate_Progress_Title,
                            Resources.CheckForUpdate_Progress, null, null, null, cancellationTokenSource.Cancel);
            }
        }

        private bool IsDownloadNewVersionRequested(UpdateResult updateResult)
        {
            string message;
            var buttonConfiguration = MessageBoxButton.OK;
            var icon = MessageBoxImage.Information;
            // Canceled returns false without showing a box, and any unlisted value throws
            // ArgumentException. Only NewVersionAvailable switches to Yes/No; the other cases use
            // an OK-only box, which cannot return Yes, so this method yields true only after the
            // user accepts a new version.
            switch (updateResult)
            {
                case UpdateResult.NewVersionAvailable:
                    message = Regex.Unescape(Resources.CheckForUpdate_Result_NewVersion);
                    buttonConfiguration = MessageBoxButton.YesNo;
                    break;
                case UpdateResult.UpToDate:
                    message = Resources.CheckForUpdate_Result_UpToDate;
                    break;
                case UpdateResult.NoServerContact:
                    message = Resources.CheckForUpdate_Result_NoContact;
                    icon = MessageBoxImage.Error;
                    break;
                case UpdateResult.Error:
                    message = Resources.CheckForUpdate_Result_Error;
                    icon = MessageBoxImage.Error;
                    break;
                case UpdateResult.Canceled:
                    return false;
                default:
                    throw new ArgumentException("Unsupported update result: " + updateResult);
            }

            MessageBoxResult result = this.viewService.ShowMessageBox(
                this,
                message,
                Resources.CheckForUpdate_Result_Title,
                buttonConfiguration,
                icon);

            return result == MessageBoxResult.Yes;
        }

        private async Task DownloadLatestVersionAsync()
        {
            // A Win32Exception raised during the download is logged as a warning and swallowed, so
            // the command completes normally. Any other exception type still propagates out of
            // this method.
            try
            {
                await this.progressService.ShowProgressDialogAsync(
                    this,
                    this.productUpdatesService.DownloadLatestVersionAsync(),
                    Resources.CheckForUpdate_Download_Title,
                    Resources.CheckForUpdate_Download,
                    Resources.CheckForUpdate_Download_Failed).ConfigureAwait(true);
            }
            catch (Win32Exception exception)
            {
                Log.Warn("Failed to open explorer {0}", exception);
            }
        }
    }
}

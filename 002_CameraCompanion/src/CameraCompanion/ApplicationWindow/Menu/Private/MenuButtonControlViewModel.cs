/*
 * Backs the application's menu button. The constructor stores the injected services and wraps each
 * menu action in a command: sign in or out, help, system report, update check, site-switch flyout,
 * about, contact information, log out and feedback. The visibility and text properties are
 * computed from those services and from CurrentContent each time they are read, so they change
 * only when a notification is raised; the CurrentContent setter raises one for every property. The
 * owner assigns ShowSignInPageAction and IsInSignIn after construction, and they must be set
 * before any command or property that calls them. Long operations run inside progress dialogs, and
 * their outcomes are reported in message boxes.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private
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
    using global::Common.FileSystem;
    using global::Common.Help;
    using Components.Progress;
    using Configuration.ContactInformation;
    using Components.ContactInformation;
    using Menu.ProductUpdates;
    using Menu.Private.Feedback;
    using LogIn;
    using SetupWizard;
    using SignIn;
    using SignIn.OAuth;
    using SignIn.UserAccount;
    using Sites;
    using Sites.Access.User;
    using Sites.InternetSites;
    using Sites.SwitchToSite;
    using Cameras;
    using About;
    using Components.ApplicationWindow;
    using SystemReport;

    sealed class MenuButtonControlViewModel : ViewModelBase, IMenuButtonControlViewModel
    {
        /// <summary>
        /// Prefix of the suggested report file name; OpenSaveSystemReportFileDialog joins it with a
        /// timestamp and the .zip extension.
        /// </summary>
        const string DefaultSystemReportFilePrefix = "CameraCompanionSystemReport";
        /// <summary>
        /// Uses dashes and an underscore rather than colons, because colons are not allowed in
        /// Windows file names.
        /// </summary>
        const string SystemReportFileDateFormat = "yyyy-MM-dd_HH-mm-ss";

        readonly IHelpService helpService;
        /// <summary>
        /// Called on every ShowHelp, so the help topic follows whatever is displayed at that moment
        /// instead of a value fixed at construction.
        /// </summary>
        readonly Func<HelpId> currentHelpId;
        readonly IViewService viewService;
        readonly IProgressService progressService;
        readonly ISystemReportService systemReportService;
        readonly IFileSystemOperations fileSystemOperations;
        readonly ICameraService cameraService;
        readonly ISiteService siteService;
        readonly IProductUpdatesService productUpdatesService;
        readonly ICurrentUserService currentUserService;
        readonly ISystemReportDirectorySetting systemReportDirectorySetting;
        readonly IContactInformationSetting contactInformationSetting;
        /// <summary>
        /// Builds a new contact information view model from the current setting values each time
        /// the dialog opens.
        /// </summary>
        readonly Func<ContactInformationViewModelData, IContactInformationViewModel> contactInformationViewModelProvider;
        readonly ILogOutService logOutService;
        readonly ISignInService signInService;
        readonly ITokenCredentialsService tokenCredentialsService;
        readonly IUserAccountDialogViewModel userAccountDialogViewModel;
        readonly IInternetSiteSyncService internetSiteSyncService;
        readonly ISwitchSiteFlyOutControlViewModel switchSiteFlyOutControlViewModel;
        readonly RelayCommandAsync showFeedbackCommand;

        /// <summary>
        /// feedbackService is never stored in a field; only the two lambdas of the feedback command
        /// capture it. The constructor calls no service methods, it just assigns dependencies and
        /// creates commands.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Fix when possible.")]
        public MenuButtonControlViewModel(IHelpService helpService, Func<HelpId> currentHelpId, IViewService viewService
            , IProgressService progressService, ISystemReportService systemReportService, ISystemReportDirectorySetting systemReportDirectorySetting
            , ICameraService cameraService, ISiteService siteService, IFileSystemOperations fileSystemOperations, IAboutDialogViewModel aboutDialogViewModel
            , IProductUpdatesService productUpdatesService, ICurrentUserService currentUserService, Func<ContactInformationViewModelData, IContactInformationViewModel> contactViewModelProvider
            , IContactInformationSetting contactInformationSetting, ILogOutService logOutService, ISignInService signInService, ITokenCredentialsService tokenCredentialsService
            , IUserAccountDialogViewModel userAccountDialogViewModel, IInternetSiteSyncService internetSiteSyncService, ISwitchSiteFlyOutControlViewModel switchSiteFlyOutControlViewModel
            , IFeedbackService feedbackService)
        {
            AboutDialogViewModel = aboutDialogViewModel;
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
            contactInformationViewModelProvider = contactViewModelProvider;
            this.currentUserService = currentUserService;
            this.contactInformationSetting = contactInformationSetting;
            this.logOutService = logOutService;
            this.signInService = signInService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.userAccountDialogViewModel = userAccountDialogViewModel;
            this.internetSiteSyncService = internetSiteSyncService;
            this.switchSiteFlyOutControlViewModel = switchSiteFlyOutControlViewModel;

            TelvonexSignInCommand = new RelayCommandAsync(SignInAndOutAsync);
            ShowHelpCommand = new RelayCommand(ShowHelp);
            GenerateSystemReportCommand = new RelayCommandAsync(GenerateSystemReportAsync);
            CheckForUpdateCommand = new RelayCommandAsync(CheckForUpdateAsync);
            OpenFlyOutCommand = new RelayCommandAsync(OpenFlyOutAsync);
            ShowAboutCommand = new RelayCommand(ShowAbout);
            ShowContactInformationCommand = new RelayCommand(ShowContactInformation);
            LogOutCommand = new RelayCommand(LogOut);
            // The second lambda is the command's can-execute check, so feedback is available only
            // when feedbackService reports a non-release build. This view model is passed in as
            // the dialog's owner.
            showFeedbackCommand = new RelayCommandAsync(() => feedbackService.ShowFeedbackDialogAsync(this), () => !feedbackService.IsReleaseBuild());
        }

        /// <summary>
        /// Gets the log in or out command.
        /// </summary>
        public RelayCommandAsync TelvonexSignInCommand { get; private set; }

        /// <summary>
        /// Gets the show help command.
        /// </summary>
        public ICommand ShowHelpCommand { get; private set; }

        /// <summary>
        /// Gets the show feedback command.
        /// </summary>
        public RelayCommandAsync ShowFeedbackCommand
        {
            get { return showFeedbackCommand; }
        }

        /// <summary>
        /// Gets the generate system report command.
        /// </summary>
        public RelayCommandAsync GenerateSystemReportCommand { get; private set; }

        /// <summary>
        /// Gets the check for update command.
        /// </summary>
        public RelayCommandAsync CheckForUpdateCommand { get; private set; }

        /// <summary>
        /// Gets the open fly out menu command.
        /// </summary>
        public RelayCommandAsync OpenFlyOutCommand { get; private set; }

        /// <summary>
        /// Gets the contact information command.
        /// </summary>
        public ICommand ShowContactInformationCommand { get; private set; }

        /// <summary>
        /// Gets the about box command.
        /// </summary>
        public ICommand ShowAboutCommand { get; private set; }

        /// <summary>
        /// Gets the log out command.
        /// </summary>
        public ICommand LogOutCommand { get; private set; }

        /// <summary>
        /// Gets or sets the action of showing the sign in page.
        /// </summary>
        public Action ShowSignInPageAction { get; set; }

        /// <summary>
        /// The same instance is reused every time the about dialog opens.
        /// </summary>
        public IAboutDialogViewModel AboutDialogViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the value indicating if the user is in the sign in wizard page.
        /// </summary>
        public Func<bool> IsInSignIn { get; set; }

        /// <summary>
        /// Raising notifications for all properties makes bindings re-read every computed
        /// visibility and text below for the new content.
        /// </summary>
        public IMainWindowContent CurrentContent
        {
            get { return Get<IMainWindowContent>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Always the opposite of RegularImageVisibility: wizard content shows the dark image. Any
        /// other content, including null, shows the regular one, because a null is-check is false.
        /// </summary>
        public Visibility DarkImageVisibility => CurrentContent is IWizardControlViewModel
                    ? Visibility.Visible
                    : Visibility.Hidden;

        public Visibility RegularImageVisibility => CurrentContent is IWizardControlViewModel
                    ? Visibility.Hidden
                    : Visibility.Visible;

        /// <summary>
        /// Read through the setting on every evaluation. Hidden keeps the item's layout space,
        /// whereas Collapsed would remove it.
        /// </summary>
        public Visibility ContactInformationVisibility => contactInformationSetting.Value.HasContactInformation
                    ? Visibility.Visible
                    : Visibility.Hidden;

        /// <summary>
        /// Shows the sign-out text while token credentials exist and the sign-in text otherwise,
        /// matching the branch taken in SignInAndOutAsync.
        /// </summary>
        public string SignInStatusText => tokenCredentialsService.HasCredentials ? Properties.Resources.HelpButtonControlViewModel_SignOut : Properties.Resources.HelpButtonControlViewModel_SignIn;

        public Visibility LogOutVisibility => cameraService.IsLoggedIn ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Needs a camera login and at least two sites, because with a single site there is nothing
        /// to switch to. Count() walks the whole Sites sequence on each read.
        /// </summary>
        public Visibility SwitchSiteVisibility => cameraService.IsLoggedIn && siteService.Sites.Count() > 1 ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Calls the IsInSignIn delegate on every read, so the delegate must be assigned before a
        /// binding evaluates this property.
        /// </summary>
        public Visibility SignInSolmeBexVisibility => IsInSignIn() ? Visibility.Hidden : Visibility.Visible;

        /// <summary>
        /// Empty when no site is current; otherwise the resource text is formatted with the current
        /// site's name.
        /// </summary>
        public string LogOutHeader
            => siteService.CurrentSite != null ? Properties.Resources.HelpButtonControlViewModel_LogOut.FormatUI(siteService.CurrentSite.Name) : string.Empty;

        async Task SignInAndOutAsync()
        {
            // When credentials already exist, the command opens the user account dialog instead of
            // signing out directly.
            if (tokenCredentialsService.HasCredentials)
            {
                viewService.ShowDialog<UserAccountDialog>(this, userAccountDialogViewModel);
                return;
            }

            // A false result from SignIn ends the command with no further action.
            if (!signInService.SignIn(this, false, false))
            {
                return;
            }

            // After a successful sign-in, a camera login leads to a site sync; without one the
            // sign-in page is shown so the user can log in.
            if (cameraService.IsLoggedIn)
            {
                // Runs with CancellationToken.None, so nothing here can cancel the sync.
                await internetSiteSyncService.SynchronizeAsync(false, CancellationToken.None);
            }
            else
            {
                ShowSignInPageAction();
            }
        }

        void ShowHelp()
        {
            // Fetched at click time so the help matches the page currently shown.
            var helpId = currentHelpId();
            Log.Info("ControlEvent - show help id: {0}", helpId);
            helpService.ShowHelp(this, helpId);
        }

        /// <summary>
        /// Runs three steps in order: confirm with the user, choose a target file, then generate
        /// under a progress dialog. Declining the warning or dismissing the save dialog ends the
        /// command before any report is started.
        /// </summary>
        async Task GenerateSystemReportAsync()
        {
            Log.Info("ControlEvent - generate system report");

            if (!ShouldGenerateSystemReport())
            {
                return;
            }

            string fileName = OpenSaveSystemReportFileDialog();

            if (fileName == null)
            {
                return;
            }

            var cancellationTokenSource = new CancellationTokenSource();
            // The report task starts when its method is called, before the progress dialog
            // appears, and receives the token. The dialog's cancel action cancels that token. The
            // r => r selector passes the task's boolean result through as the dialog's result.
            bool successful = await progressService.ShowProgressDialogAsync(
                this,
                systemReportService.GenerateSystemReportAsync(fileName, cancellationTokenSource.Token, true),
                Properties.Resources.SystemReport_Title,
                Properties.Resources.SystemReport.FormatUI(),
                Properties.Resources.SystemReport_ResultText_Failed,
                r => r,
                cancelAction: cancellationTokenSource.Cancel);

            // Only a true result produces the success message; nothing further is shown here when
            // it is false.
            if (successful)
            {
                viewService.ShowMessageBox(this, Properties.Resources.SystemReport_ResultText_Success, Properties.Resources.SystemReport_Title);
            }
        }

        bool ShouldGenerateSystemReport()
        {
            // When not logged in, the user is warned and the report goes ahead only on Yes.
            if (!cameraService.IsLoggedIn)
            {
                // Regex.Unescape turns escape sequences stored in the resource text, such as \n,
                // into real characters before display.
                return viewService.ShowMessageBox(
                    this,
                    Regex.Unescape(Properties.Resources.SystemReport_NotLoggedInWarningText),
                    Properties.Resources.SystemReport_Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning) == MessageBoxResult.Yes;
            }

            // The || short-circuits, so an administrator goes ahead without a prompt. Every other
            // access level sees the not-admin warning and goes ahead only on Yes.
            return currentUserService.CurrentUserAccessLevel == UserAccessLevel.Administrator
                         || viewService.ShowMessageBox(
                                this,
                                Regex.Unescape(Properties.Resources.SystemReport_NotAdminWarningText),
                                Properties.Resources.SystemReport_Title,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Returns the chosen full path, or null when the user dismisses the dialog.
        /// </summary>
        string OpenSaveSystemReportFileDialog()
        {
            // A stored directory that no longer exists is reset to the default. This changes the
            // setting itself, not only this dialog's starting folder.
            if (!fileSystemOperations.DirectoryExists(systemReportDirectorySetting.Value))
            {
                systemReportDirectorySetting.Value = systemReportDirectorySetting.DefaultValue;
            }

            // Suggested name built from the prefix, the current local time in the format above,
            // and the .zip extension.
            var fileName = fileSystemOperations.GetTimestampedFileName(
                                DefaultSystemReportFilePrefix,
                                DateTime.Now,
                                ".zip",
                                SystemReportFileDateFormat);
            var settings = new SaveFileDialogSettings
            {
                Filter = Properties.Resources.SystemReport_SaveFileFilter,
                InitialDirectory = systemReportDirectorySetting.Value,
                FileName = fileName
            };
            // settings.FileName is read after the dialog returns and treated as the path the user
            // selected.
            var fileSelected = viewService.ShowSaveFileDialog(this, settings);

            // Both a null result and a false result mean no file was chosen.
            if (!fileSelected.HasValue || !fileSelected.Value)
            {
                return null;
            }

            // Stores the chosen folder so the next report dialog starts there.
            systemReportDirectorySetting.Value = Path.GetDirectoryName(settings.FileName);
            return settings.FileName;
        }

        /// <summary>
        /// Checks first and downloads only when the user answered Yes to the result message.
        /// </summary>
        async Task CheckForUpdateAsync()
        {
            Log.Info("ControlEvent - Checking for update");

            var updateResult = await ContactUpdateServerAsync();

            if (IsDownloadNewVersionRequested(updateResult))
            {
                await DownloadLatestVersionAsync();
            }
        }

        async Task OpenFlyOutAsync()
        {
            // A null result means no site was picked, and nothing happens.
            var siteToSwitch = await switchSiteFlyOutControlViewModel.OpenFlyOutAsync();

            if (siteToSwitch != null)
            {
                // Passes the picked site to LogOut, unlike LogOut below, which passes null. The
                // sign-in page is then shown, so a site switch goes through a fresh login.
                logOutService.LogOut(siteToSwitch);
                ShowSignInPageAction();
            }
        }

        void ShowContactInformation()
        {
            Log.Info("ControlEvent - show contact information box");

            // Values are read from the setting when the command runs, so changes to the contact
            // information show up the next time the dialog opens.
            var data = new ContactInformationViewModelData(
                    contactInformationSetting.Value.CompanyName,
                    contactInformationSetting.Value.ContactInformationDetails,
                    contactInformationSetting.Value.PictureFilePath);

            var viewModel = contactInformationViewModelProvider(data);

            viewService.ShowDialog<ContactInformationDialog>(this, viewModel);
        }

        void ShowAbout()
        {
            Log.Info("ControlEvent - show about box");
            viewService.ShowDialog<AboutDialog>(this, AboutDialogViewModel);
        }

        void LogOut()
        {
            // Logs out with no target site, then shows the sign-in page.
            logOutService.LogOut(null);
            ShowSignInPageAction();
        }

        async Task<UpdateResult> ContactUpdateServerAsync()
        {
            // The token source is disposed only after the awaited check completes. Its Cancel
            // method is the progress dialog's cancel action.
            using (var cts = new CancellationTokenSource())
            {
                return await progressService.ShowProgressDialogAsync(
                           this,
                           productUpdatesService.CheckForUpdateAsync(true, cts.Token),
                           Properties.Resources.CheckForUpdate_Progress_Title,
                           Properties.Resources.CheckForUpdate_Progress,
                           cancelAction: cts.Cancel);
            }
        }

        /// <summary>
        /// Maps each update result to a message, a button set and an icon. Only NewVersionExists
        /// offers Yes/No, so only that case can return true; for example, NoContact shows an error
        /// icon with OK and returns false. Canceled returns false without showing a message.
        /// </summary>
        bool IsDownloadNewVersionRequested(UpdateResult updateResult)
        {
            string message;
            MessageBoxButton button = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.Information;

            switch (updateResult)
            {
                case UpdateResult.NewVersionExists:
                    // Unescaped like the system report warnings, so escape sequences in the
                    // resource become real characters.
                    message = Regex.Unescape(Properties.Resources.CheckForUpdate_Result_NewVersion);
                    button = MessageBoxButton.YesNo;
                    break;
                case UpdateResult.UpToDate:
                    message = Properties.Resources.CheckForUpdate_Result_UpToDate;
                    break;
                case UpdateResult.NoContact:
                    message = Properties.Resources.CheckForUpdate_Result_NoContact;
                    icon = MessageBoxImage.Error;
                    break;
                case UpdateResult.Error:
                    message = Properties.Resources.CheckForUpdate_Result_Error;
                    icon = MessageBoxImage.Error;
                    break;
                case UpdateResult.Canceled:
                    return false;
                default:
                    // Any result value not listed above throws instead of showing a message.
                    throw new ArgumentException("Unsupported update result: " + updateResult);
            }

            return viewService.ShowMessageBox(this, message, Properties.Resources.CheckForUpdate_Result_Title, button, icon) == MessageBoxResult.Yes;
        }

        async Task DownloadLatestVersionAsync()
        {
            // Only a Win32Exception is caught and logged as a warning. Any other exception passes
            // to the caller of the command.
            try
            {
                await progressService.ShowProgressDialogAsync(
                    this,
                    productUpdatesService.DownloadLatestVersionAsync(),
                    Properties.Resources.CheckForUpdate_Download_Title,
                    Properties.Resources.CheckForUpdate_Download,
                    Properties.Resources.CheckForUpdate_Download_Failed);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                Log.Warn("Failed to open explorer {0}", ex);
            }
        }
    }
}

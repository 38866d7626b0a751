/*
 * Runs the automatic NAS setup page of the network share wizard. On entering the page going
 * forward, ApplyConfigurationResultAsync stores the share, builds the list of cameras to set up,
 * asks the NAS whether it supports automatic setup, then tries the setup with the discovery
 * credentials and moves on by itself if that works. If it fails, the user can type credentials,
 * and OnNavigatingToNextAsync retries with them. Most view properties are computed from Status,
 * and its setter calls updateAction and refreshes every bound property on each assignment. There
 * are two cancellation sources, one for the compatibility check and one for the
 * build-and-configure step, and Cancel signals both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.Core;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using Telvonex.Vapix.Shares;
using Common.Help;
using CameraCompanion.Properties;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Automatic
{
    /// <summary>
    /// Implements ICameraConfigurationObserver so that CameraConfigurationUpdated gets the latest
    /// configuration of each registered camera, which ConvertToCameraNasInfoList later reads.
    /// </summary>
    public class NetworkShareAutoConfigControlViewModel : NetworkShareWizardPage, INetworkShareAutoConfigControlViewModel, ICameraConfigurationObserver
    {
        #region Private Fields

        /*
         * The 'navigateTriggeredAction' gets invoked when navigating to the next step is triggered. The only caller currently is 'ApplyConfigurationResultAsync'.
         * The purpose of this delegate is to allow the viewodel to setup then navigate automatically without exposing unsafe methods.
         */
        private readonly Func<Task> navigateTriggeredAction;

        // Invokes the update action, which will notify the view and update load.
        private readonly Action updateAction;

        private readonly INasService nasService;

        private readonly IViewService viewService;

        /// <summary>
        /// Holds at most one configuration per camera Id, kept current by
        /// CameraConfigurationUpdated. It is the source of cameras already stored on the share
        /// being set up.
        /// </summary>
        private readonly IList<CameraConfiguration> configurations;

        /// <summary>
        /// Kept as a field because CanNavigateToNext calls it directly, on top of its registration
        /// as the UserName validator.
        /// </summary>
        private readonly AutoNetworkStorageUserNameValidator validator;

        /// <summary>
        /// A new source is made on each AutoConfigureNasAsync call. It stays null until the first
        /// attempt, so Cancel checks for null.
        /// </summary>
        private CancellationTokenSource cancellationSource;

        /// <summary>
        /// Made only by ApplyConfigurationResultAsync for the compatibility check, so it is null
        /// until the page is first entered going forward.
        /// </summary>
        private CancellationTokenSource checkCancellationSource;

        /// <summary>
        /// Set to true when the automatic attempt with discovery credentials fails, and cleared
        /// each time the page is entered going forward. It gates both the manual credentials area
        /// and the retry in OnNavigatingToNextAsync.
        /// </summary>
        private bool initialConfigFailed;

        #endregion

        #region Constructors

        public NetworkShareAutoConfigControlViewModel(
            Func<Task> navigateTriggeredAction,
            Action updateAction,
            INasService nasService,
            ICameraService cameraService,
            ICameraConfigurationService cameraConfigurationService,
            IViewService viewService)
        {
            // Only navigateTriggeredAction is checked here. The other dependencies are stored as
            // passed.
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(navigateTriggeredAction);
            this.navigateTriggeredAction = navigateTriggeredAction;
            this.updateAction = updateAction;
            this.nasService = nasService;
            this.viewService = viewService;

            // Both lists begin empty. CameraNasInfoList is rebuilt on each forward entry, while
            // configurations grows as observer callbacks arrive.
            configurations = new List<CameraConfiguration>();
            CameraNasInfoList = new List<CameraNasInfo>();

            // Register all cameras for watching
            foreach (Camera camera in cameraService.Cameras)
            {
                // Only cameras present in cameraService.Cameras at construction are registered, so
                // later cameras never report here.
                cameraConfigurationService.RegisterConfigurationObserver(camera, this);
            }

            validator = new AutoNetworkStorageUserNameValidator();
            // UserName is validated only while CanValidateUserName is true. That stops an empty
            // field from showing a validation error before the user has typed anything.
            RegisterValidators(() => this.UserName, () => CanValidateUserName, validator);
        }

        #endregion

        #region Properties

        #region ViewModel

        public string UserName
        {
            get
            {
                return Get<string>("UserName");
            }
            set
            {
                // Enables validation before the value is stored, so from the first assignment on,
                // the new user name is subject to the validator.
                CanValidateUserName = true;
                Set(value, "UserName");
            }
        }

        public string Password
        {
            get
            {
                return Get<string>("Password");
            }
            set
            {
                Set(value, "Password");
            }
        }

        public bool IsPasswordFocused
        {
            get
            {
                return Get<bool>("IsPasswordFocused");
            }
            set
            {
                Set(value, "IsPasswordFocused");
            }
        }

        /// <summary>
        /// Credential inputs are locked only during the configuration step, not during the
        /// compatibility check.
        /// </summary>
        public bool CredentialsEnabled
        {
            get
            {
                return Status != NasAutomaticConfigurationStatus.Configuring;
            }
        }

        /// <summary>
        /// Maps the five error statuses to their messages. WarningVisibility tests the same five,
        /// so the text is never empty while the warning is visible.
        /// </summary>
        public string WarningText
        {
            get
            {
                switch (Status)
                {
                    case NasAutomaticConfigurationStatus.AuthenticationError:
                        return Properties.Resources.NetworkShareAutoConfig_AuthenticationError;

                    case NasAutomaticConfigurationStatus.InsufficientSpaceError:
                        return Properties.Resources.NetworkShareAutoConfig_InsufficientSpaceError;

                    case NasAutomaticConfigurationStatus.UnableToConfigure:
                        return Properties.Resources.NetworkShareAutoConfig_UnableToConfigure;

                    case NasAutomaticConfigurationStatus.Canceled:
                        return Properties.Resources.NetworkShareAutoConfig_Canceled;

                    case NasAutomaticConfigurationStatus.CommunicationError:
                        return Properties.Resources.NetworkShareAutoConfig_CommunicationError;

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The else branch covers every other status, but the text only shows while
        /// ProgressVisibility is Visible, that is during CheckingCompatibility or Configuring.
        /// </summary>
        public string ProgressText
        {
            get
            {
                if (Status == NasAutomaticConfigurationStatus.CheckingCompatibility)
                {
                    return Properties.Resources.NetworkShareAutoConfig_CheckingCompatibility;
                }
                else
                {
                    return Properties.Resources.NetworkShareAutoConfig_Configuring;
                }
            }
        }

        public Visibility ProgressVisibility
        {
            get
            {
                if (Status != NasAutomaticConfigurationStatus.CheckingCompatibility && Status != NasAutomaticConfigurationStatus.Configuring)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The manual credentials area appears only after the discovery attempt failed and a retry
        /// is still possible. For example, after AuthenticationError is reset to Ok it is Visible,
        /// but after InsufficientSpaceError or Canceled it is Collapsed.
        /// </summary>
        public Visibility IsConfigurableVisibility
        {
            get
            {
                // Updates when property value changes to refresh view
                if (initialConfigFailed &&
                    Status != NasAutomaticConfigurationStatus.CheckingCompatibility &&
                    Status != NasAutomaticConfigurationStatus.UnableToConfigure &&
                    Status != NasAutomaticConfigurationStatus.InsufficientSpaceError &&
                    Status != NasAutomaticConfigurationStatus.Canceled)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility WarningVisibility
        {
            get
            {
                if (Status != NasAutomaticConfigurationStatus.AuthenticationError &&
                    Status != NasAutomaticConfigurationStatus.CommunicationError &&
                    Status != NasAutomaticConfigurationStatus.InsufficientSpaceError &&
                    Status != NasAutomaticConfigurationStatus.UnableToConfigure &&
                    Status != NasAutomaticConfigurationStatus.Canceled)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public NasAutomaticConfigurationStatus Status
        {
            get
            {
                return Get<NasAutomaticConfigurationStatus>("Status");
            }
            private set
            {
                // The value is stored first, so updateAction and the property refresh see the new
                // status and derived properties such as WarningText are recomputed.
                Set(value, "Status");
                updateAction();
                NotifyAllPropertiesChanged();
            }
        }

        #endregion

        /// <summary>
        /// Forward navigation is blocked while checking or configuring and after a cancel. After
        /// AuthenticationError, CommunicationError or Unknown, it is allowed only if the current
        /// UserName passes the validator. Any other status allows it.
        /// </summary>
        public override bool CanNavigateToNext
        {
            get
            {
                /*
                 * Data will be processed when this page is navigated back to.
                 * NAS credentials can only be revalidated when the user tries to navigate forward after failing to navigate forward.
                 * Time between the two steps is used to determine if a different account is used on the NAS
                 * which then will allow navigation to the next page without a NAS configuration.
                 */
                if (Status == NasAutomaticConfigurationStatus.CheckingCompatibility ||
                    Status == NasAutomaticConfigurationStatus.Configuring ||
                    Status == NasAutomaticConfigurationStatus.Canceled ||
                    (HasNasCommunicationError() && !validator.Validate(UserName)))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Going back is blocked only during the configuration step; it remains possible while
        /// compatibility is being checked.
        /// </summary>
        public override bool CanNavigateToPrevious
        {
            get
            {
                return Status != NasAutomaticConfigurationStatus.Configuring;
            }
        }

        public override HelpId HelpId
        {
            get
            {
                return HelpId.NetworkShareAutoControl;
            }
        }

        /// <summary>
        /// Set on each forward entry, and must be set before AutoConfigureNasAsync, which reads its
        /// Address and ShareName. ConvertToCameraNasInfoList compares its Path.
        /// </summary>
        private NetworkShareInfo CurrentNetworkShareInfo { get; set; }

        private IList<CameraNasInfo> CameraNasInfoList { get; set; }

        /// <summary>
        /// Assigned only after a fully successful configuration, and handed on by
        /// AppendConfigurationResult.
        /// </summary>
        private ConfigureNasResult ConfigureNasResult { get; set; }

        private bool CanValidateUserName { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Either source may still be null if its operation never started. Signalling a source that
        /// has already finished has no effect on later attempts, since each attempt creates a new
        /// one.
        /// </summary>
        public override void Cancel()
        {
            if (cancellationSource != null)
            {
                cancellationSource.Cancel();
            }

            if (checkCancellationSource != null)
            {
                checkCancellationSource.Cancel();
            }
        }

        public override async Task ApplyConfigurationResultAsync(
            NetworkShareWizardConfiguration configuration,
            bool navigatesToPrevious = false)
        {
            // Going back to this page leaves status, credentials and results as they were, so the
            // user returns to the previous outcome.
            if (!navigatesToPrevious)
            {
                // Store current network share to detect NAS account change when navigating back
                CurrentNetworkShareInfo = configuration.CurrentNetworkShareInfo;
                ConvertToCameraNasInfoList(configuration.WizardCameras);
                initialConfigFailed = false;

                /* Check for NAS API
                 * This also triggers the server to authenticate the NAS. */
                Status = NasAutomaticConfigurationStatus.CheckingCompatibility;
                checkCancellationSource = new CancellationTokenSource();
                // Asking the NAS for its API also makes it authenticate, per the note above.
                // IsSkipped takes the answer before the cancellation check.
                bool isAutoConfigurable = await nasService.IsAutoConfigurableNasAsync(CurrentNetworkShareInfo.Address, checkCancellationSource.Token);
                IsSkipped = !isAutoConfigurable;

                // Cancellation is detected through the token rather than an exception here. The
                // method returns without changing Status, so it stays CheckingCompatibility.
                if (checkCancellationSource.IsCancellationRequested)
                {
                    Log.Info("NAS API investigation was canceled.");
                    return;
                }

                if (IsSkipped)
                {
                    Status = NasAutomaticConfigurationStatus.IsNotAutoConfigurable;
                }
                else
                {
                    /* Don't fail when username validation fails on automatic page.
                     * Automatic configuration can succeed using stored credentials or from being authenticated with camera credentials on the NAS */
                    CanValidateUserName = false;
                    // The first attempt always uses the discovery credentials rather than anything
                    // typed on this page.
                    bool success = await AutoConfigureNasAsync(configuration.DiscoveryUserName, configuration.DiscoveryPassword);

                    if (success)
                    {
                        // Instantly move forward to next page
                        UserName = configuration.DiscoveryUserName;
                        Password = configuration.DiscoveryPassword;
                        await navigateTriggeredAction();
                    }
                    else
                    {
                        // An authentication failure on the silent first attempt is cleared, so the
                        // user first sees an empty credentials form rather than an error. Other
                        // failure statuses keep their warning.
                        if (Status == NasAutomaticConfigurationStatus.AuthenticationError)
                        {
                            // Reset so any validation error goes away
                            Status = NasAutomaticConfigurationStatus.Ok;
                        }

                        initialConfigFailed = true;
                    }
                }

                // Refresh html view
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// A skipped page only clears the automatic flag; otherwise the stored configuration result
        /// is passed on with the flag set.
        /// </summary>
        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            if (IsSkipped)
            {
                configuration.IsAutomaticInstallation = false;
            }
            else
            {
                configuration.ConfigureNasResult = this.ConfigureNasResult;
                configuration.IsAutomaticInstallation = true;
            }
        }

        /// <summary>
        /// Called when the user presses Next. Not enough space turns the page into a skip. After a
        /// failed first attempt, still open to retry, the typed UserName and Password are tried,
        /// and navigation goes ahead only if that returns true. Every other case proceeds at once.
        /// </summary>
        public override async Task<bool> OnNavigatingToNextAsync()
        {
            // Invoked when user manually moves to the next page.
            if (Status == NasAutomaticConfigurationStatus.InsufficientSpaceError)
            {
                IsSkipped = true;
            }

            if (initialConfigFailed && !IsSkipped && Status != NasAutomaticConfigurationStatus.UnableToConfigure && Status != NasAutomaticConfigurationStatus.Canceled)
            {
                return await AutoConfigureNasAsync(UserName, Password);
            }

            return true;
        }

        public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
        {
            // Cameras are matched by Id. A newer configuration replaces the older one in the same
            // list position instead of being appended.
            CameraConfiguration existingConfiguration = configurations.FirstOrDefault(c => c.Camera.Id == cameraConfiguration.Camera.Id);
            if (existingConfiguration == null)
            {
                configurations.Add(cameraConfiguration);
            }
            else
            {
                configurations[configurations.IndexOf(existingConfiguration)] = cameraConfiguration;
            }
        }

        /// <summary>
        /// Configuration runs in two phases sharing one token: BuildNasConfigurationAsync plans the
        /// change, then ConfigureNasAsync applies it. A bad result from either phase sets Status
        /// through HandleConfigurationResult and returns false. Cancellation, including the user
        /// declining in ShowWarning, ends as Canceled. Only full success stores the result and sets
        /// Ok.
        /// </summary>
        private async Task<bool> AutoConfigureNasAsync(string userName, string password)
        {
            // Clears the focus flag so that a later InvalidCredentialsError, which sets it to
            // true, registers as a change and focuses the password box again.
            this.ResetInputFocus();
            Status = NasAutomaticConfigurationStatus.Configuring;
            cancellationSource = new CancellationTokenSource();

            NasConfiguration nasConfiguration;
            ConfigureNasResult configureResult;
            try
            {
                nasConfiguration = await nasService.BuildNasConfigurationAsync(
                    CurrentNetworkShareInfo.Address,
                    new NetworkCredential(userName, password),
                    CurrentNetworkShareInfo.ShareName,
                    CameraNasInfoList,
                    cancellationSource.Token);

                if (!HandleConfigurationResult(nasConfiguration.NasCommunicationResult))
                {
                    return false;
                }

                // The user is asked before ConfigureNasAsync runs, so declining stops the process
                // before the NAS is changed.
                ShowWarning(nasConfiguration);
                configureResult = await nasService.ConfigureNasAsync(nasConfiguration, cancellationSource.Token);
            }
            catch (OperationCanceledException)
            {
                Log.Info("NAS configuration was canceled.");
                Status = NasAutomaticConfigurationStatus.Canceled;
                return false;
            }

            if (!HandleConfigurationResult(configureResult.NasCommunicationResult))
            {
                return false;
            }

            ConfigureNasResult = configureResult;
            Status = NasAutomaticConfigurationStatus.Ok;
            return true;
        }

        /// <summary>
        /// Returns true only for Success. Credential errors also focus the password box. Any
        /// unlisted result becomes UnableToConfigure and marks the page skipped, so the wizard
        /// continues without automatic setup.
        /// </summary>
        private bool HandleConfigurationResult(NasCommunicationResult result)
        {
            switch (result)
            {
                case NasCommunicationResult.Success:
                    return true;

                case NasCommunicationResult.InvalidCredentialsError:
                    Status = NasAutomaticConfigurationStatus.AuthenticationError;
                    FocusTextInput();
                    return false;

                case NasCommunicationResult.CommunicationError:
                    Status = NasAutomaticConfigurationStatus.CommunicationError;
                    return false;

                case NasCommunicationResult.NotEnoughRoomError:
                    Status = NasAutomaticConfigurationStatus.InsufficientSpaceError;
                    return false;

                default:
                    Status = NasAutomaticConfigurationStatus.UnableToConfigure;
                    IsSkipped = true;
                    return false;
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch on each forward entry. Every wizard camera is added with
        /// true. Then each observed camera whose stored network share has exactly the same Path as
        /// the current share is added with false, its stored user name and an empty password.
        /// </summary>
        private void ConvertToCameraNasInfoList(IEnumerable<IWizardStorageCameraViewModel> wizardCameras)
        {
            CameraNasInfoList.Clear();

            // Get all cameras, even skipped ones.
            foreach (IWizardStorageCameraViewModel wizardStorageCameraViewModel in wizardCameras)
            {
                CameraNasInfoList.Add(new CameraNasInfo(wizardStorageCameraViewModel.Camera.SerialNumber, true));
            }

            // Get all the cameras configured with the old network share.
            // This is needed as the current step wizard is limited to cameras that are not yet configured.
            foreach (CameraConfiguration cameraConfiguration in configurations)
            {
                if (cameraConfiguration.SelectedStorageConfiguration != null &&
                    cameraConfiguration.SelectedStorageConfiguration.IsNetworkShare)
                {
                    NetworkShare networkShare = cameraConfiguration.SelectedStorageConfiguration.NetworkShare;
                    if (networkShare.Path == CurrentNetworkShareInfo.Path)
                    {
                        CameraNasInfoList.Add(new CameraNasInfo(
                            cameraConfiguration.Camera.SerialNumber,
                            new NetworkCredential(networkShare.UserName, string.Empty),
                            networkShare.Share,
                            networkShare.Address,
                            false));
                    }
                }
            }
        }

        private void FocusTextInput()
        {
            this.IsPasswordFocused = true;
        }

        private void ResetInputFocus()
        {
            /*
             * The trigger that sets focus to the password textfield triggers whenever the validation fails.
             * Setting the variable to false is a way of resetting the trigger.
            */
            this.IsPasswordFocused = false;
        }

        private void ShowWarning(NasConfiguration nasConfiguration)
        {
            // Flags any user whose used quota exceeds its size. For example, QuotaUsedMB 1200
            // against QuotaSizeMB 1000 triggers the question.
            bool hasOverflowingData = nasConfiguration.UsersToAddOrModify.Any(user => user.QuotaUsedMB > user.QuotaSizeMB);
            if (hasOverflowingData)
            {
                // Ask user if user wants to continue.
                MessageBoxResult result = viewService.ShowMessageBox(this, Properties.Resources.NetworkShareAutoConfig_CamerasCleaningUp,
                    Properties.Resources.NetworkShareAutoConfig_CamerasCleaningUpTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No)
                {
                    // Thrown so that AutoConfigureNasAsync's catch handles a refusal the same way
                    // as a cancellation, setting Status to Canceled.
                    throw new OperationCanceledException("User chose not to continue installation.");
                }
            }
        }

        /*
         * Only when a communication error happened we want the user to be able to move on if autoconfiguration has failed.
         * The assumption is that the camera will be configured later and the old network share is no longer accesible.
         * This means that the password from the old NAS credentials might have been used to log into another NAS.
         */
        private bool HasNasCommunicationError()
        {
            // Despite the name, authentication errors and the Unknown status count too.
            // CanNavigateToNext is the only caller, and uses it to let a validated user name move
            // forward.
            return Status == NasAutomaticConfigurationStatus.AuthenticationError
                || Status == NasAutomaticConfigurationStatus.CommunicationError
                || Status == NasAutomaticConfigurationStatus.Unknown;
        }
        #endregion
    }
}

/*
 * Backs one camera's row in the remote access configuration screen: it shows the camera's remote
 * access application status as a message or a link and turns remote access on or off when the
 * check box changes. Enabling checks UPnP, then starts, installs, reinstalls or configures the
 * camera application depending on its current status, and finally re-reads the status and tests
 * connectivity. Disabling asks the warning service for consent, stops the application and re-reads
 * the status. The async flows report each status through UpdateControlAndNotifyStatus to a
 * callback supplied by the creator, while UpdateStatus pushes status, tick state and
 * configurability into the view model and refreshes every binding.
 */
namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.RemoteAccess;
    using Telvonex.UI.Mvvm;
    using Telvonex.Vapix;
    using Telvonex.Web;

    using CameraCompanion.Cameras;
    using CameraCompanion.RemoteAccess.Acap;
    using CameraCompanion.RemoteAccess.Certificates;
    using CameraCompanion.Properties;

    using global::Common.Help;
    using CameraCompanion.Components.Configuration.InternetAccess;

    using Visibility = System.Windows.Visibility;

    /// <summary>
    /// Per-camera view model; its displayed state is Status, IsConfigurable, isTicked and the two
    /// status visibilities, which UpdateStatus sets together.
    /// </summary>
    internal class RemoteAccessCameraViewModel : ViewModelBase, IRemoteAccessCameraViewModel
    {
        #region Fields

        private readonly Camera camera;

        private readonly VapixDevice device;

        /// <summary>
        /// Callback taken from the construction parameters, receiving (ticked, configurable,
        /// status); every status change in the async flows is reported through it rather than
        /// written to fields directly.
        /// </summary>
        private readonly Action<bool, bool, AcapStatus> notifyStatusChangedAction;

        private readonly IAcapStatusService acapStatusService;

        private readonly IAcapUploadRemoveService acapUploadRemoveService;

        private readonly IAcapStartStopService acapStartStopService;

        private readonly IAcapInstallService acapInstallService;

        private readonly IRemoteAccessWarningService remoteAccessWarningService;

        private readonly IAcapConnectionService acapConnectionService;

        private readonly IRemoteAccessInformationService remoteAccessInformationService;

        private readonly IUpnpService upnpService;

        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;

        private readonly IAcapVersionService acapVersionService;

        /// <summary>
        /// Supplies the wait used after starting a stopped application, before its version is read.
        /// </summary>
        private readonly IRemoteAccessAcapStartupDelay remoteAccessAcapStartupDelay;

        private readonly IHelpService helpService;

        private readonly ICertificateDataService certificateDataService;

        private readonly ICommand showRemoteAccessHelpCommand;

        /// <summary>
        /// Backing value for IsEnabled; it changes only in UpdateStatus, never in the IsEnabled
        /// setter.
        /// </summary>
        private bool isTicked;

        #endregion

        #region Constructors

        public RemoteAccessCameraViewModel(
            RemoteAccessCameraParameters parameters,
            IAcapStatusService acapStatusService,
            IAcapUploadRemoveService acapUploadRemoveService,
            IAcapStartStopService acapStartStopService,
            IAcapInstallService acapInstallService,
            IRemoteAccessWarningService remoteAccessWarningService,
            IAcapConnectionService acapConnectionService,
            IRemoteAccessInformationService remoteAccessInformationService,
            IUpnpService upnpService,
            IAcapCharacteristicsLookup acapCharacteristicsLookup,
            IAcapVersionService acapVersionService,
            IRemoteAccessAcapStartupDelay remoteAccessAcapStartupDelay,
            IHelpService helpService,
            ICertificateDataService certificateDataService)
        {
            this.camera = parameters.Camera;
            this.notifyStatusChangedAction = parameters.NotifyStatusChangedAction;

            this.acapStatusService = acapStatusService;
            this.acapUploadRemoveService = acapUploadRemoveService;
            this.acapStartStopService = acapStartStopService;
            this.acapInstallService = acapInstallService;
            this.remoteAccessWarningService = remoteAccessWarningService;
            this.acapConnectionService = acapConnectionService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.upnpService = upnpService;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.acapVersionService = acapVersionService;
            this.remoteAccessAcapStartupDelay = remoteAccessAcapStartupDelay;
            this.helpService = helpService;
            this.certificateDataService = certificateDataService;
            // Start, stop and remove calls go through this device in plain mode, while the other
            // services are passed the camera itself.
            this.device = this.camera.ToVapixDevice(VapixSecurityMode.Plain);
            this.showRemoteAccessHelpCommand = new RelayCommand(this.ShowRemoteAccessHelp);

            // Setting the link visibility to Collapsed already makes StatusVisibility Visible
            // through its setter, so the row starts with the plain message showing.
            this.StatusAsLinkVisibility = Visibility.Collapsed;
            this.StatusVisibility = Visibility.Visible;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Current application status; the async flows set it directly in RefreshAsync and
        /// otherwise through UpdateStatus.
        /// </summary>
        public AcapStatus Status
        {
            get
            {
                return this.Get<AcapStatus>();
            }
            set
            {
                // Assigning the same value does nothing: no log line and no property
                // notifications.
                if (this.Status != value)
                {
                    Log.Info("Old status: {0}, New status: {1}, Camera: {2}",
                        this.Status,
                        value, 
                        this.camera);
                    this.Set(value);

                    // When status is changed, update visibility properties as well.
                    this.NotifyAllPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Shows the progress indicator only for the four in-progress states; every other status,
        /// including errors, hides it.
        /// </summary>
        public Visibility ProgressVisibility
        {
            get
            {
                return this.Status == AcapStatus.CheckingConnectivity
                    || this.Status == AcapStatus.CheckingStatus
                    || this.Status == AcapStatus.Configuring
                    || this.Status == AcapStatus.Disabling
                    ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string SerialNumber
        {
            get { return this.camera.SerialNumber; }
        }

        public string Name
        {
            get { return this.camera.Name; }
        }

        /// <summary>
        /// Bound to the check box; reading returns the last ticked value from UpdateStatus, while
        /// writing starts enabling or disabling and leaves the tick to be decided by the resulting
        /// status report.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isTicked;
            }

            set
            {
                if (value)
                {
                    // The enable task is not awaited, so the setter returns at once and the flow
                    // continues in the background.
                    this.EnableRemoteAccessAsync(CancellationToken.None).FailOnFaulted();
                }
                else
                {
                    this.DisableRemoteAccessAsync(CancellationToken.None).FailOnFaulted();
                }
            }
        }

        public bool IsConfigurable
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Asked of the information service on every read, not cached.
        /// </summary>
        public bool IsRemote
        {
            get
            {
                return this.remoteAccessInformationService.IsRemote(this.camera);
            }
        }

        public Visibility StatusAsLinkVisibility
        {
            get
            {
                return this.Get<Visibility>();
            }

            // Keeps the link and the plain message mutually exclusive: Visible hides the message
            // and Collapsed shows it, while Hidden leaves StatusVisibility unchanged.
            set
            {
                this.Set(value);

                // Make sure that there is one visibility set at a time (true or false).
                if (value == Visibility.Visible)
                {
                    this.StatusVisibility = Visibility.Collapsed;
                }

                if (value == Visibility.Collapsed)
                {
                    this.StatusVisibility = Visibility.Visible;
                }
            }
        }

        public Visibility StatusVisibility
        {
            get
            {
                return this.Get<Visibility>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Maps Status to display text; for NotSupported, WaitingToBeConfigured, NoConnectivity,
        /// NoInternetConnection and UpnpConnected the getter also switches the status to link form,
        /// so reading it has a side effect on StatusAsLinkVisibility.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                switch (this.Status)
                {
                    case AcapStatus.Running:
                        return Resources.RemoteAccessCameraViewmodel_OK;

                    case AcapStatus.NotSupported:
                        this.UpdateStatusAsLinkVisibility(this.Status);
                        return Resources.RemoteAccessCameraViewmodel_NotSupported;

                    // These settled states show no text; the check box alone conveys them.
                    case AcapStatus.Ok:
                    case AcapStatus.Stopped:
                    case AcapStatus.NotInstalled:
                        return string.Empty;

                    case AcapStatus.Disabling:
                        return Resources.RemoteAccess_CameraWaitingForDeactivation;

                    case AcapStatus.WaitingToBeConfigured:
                        this.UpdateStatusAsLinkVisibility(this.Status);
                        return Resources.RemoteAccessCameraViewmodel_Error;

                    case AcapStatus.Configuring:
                        return Resources.RemoteAccessCameraViewmodel_Working;

                    case AcapStatus.NoContact:
                        return Resources.ConfigurationStatus_NoContactWithCamera;

                    case AcapStatus.InvalidCredentials:
                        return Resources.ConfigurationStatus_InvalidCredentials;

                    case AcapStatus.Error:
                        return Resources.ConfigurationStatus_CameraError;

                    case AcapStatus.CheckingStatus:
                        return Resources.RemoteAccessCameraViewmodel_CheckingStatus;

                    case AcapStatus.CheckingConnectivity:
                        return Resources.RemoteAccessCameraViewmodel_CheckingConnectivity;

                    case AcapStatus.NoConnectivity:
                        this.UpdateStatusAsLinkVisibility(this.Status);
                        return Resources.RemoteAccessCameraViewmodel_NoConnectivity;

                    case AcapStatus.NoInternetConnection:
                        this.UpdateStatusAsLinkVisibility(this.Status);
                        return Resources.RemoteAccessCameraViewmodel_NoInternetConnection;

                    case AcapStatus.UpnpConnected:
                        this.UpdateStatusAsLinkVisibility(this.Status);
                        return Resources.RemoteAccessCameraViewmodel_LocalAccessRequired;
                        
                    default:
                        // Any status not listed above fails instead of showing an empty message,
                        // so a new AcapStatus member needs a case here.
                        throw Asserter.FailException("Unknown ACAP status " + this.Status);
                }
            }
        }

        public ICommand ShowRemoteAccessHelpCommand
        {
            get
            {
                return this.showRemoteAccessHelpCommand;
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Applies a status report in one step; usually reached with the values given to the notify
        /// callback, though the caller of this method is not shown here.
        /// </summary>
        public void UpdateStatus(bool ticked, bool configurable, AcapStatus status)
        {
            // Set this to collapsed as a general rule. UpdateStatusAsLinkVisibility changes this back.
            this.StatusAsLinkVisibility = Visibility.Collapsed;

            this.UpdateStatusAsLinkVisibility(status);
            this.Status = status;
            this.IsConfigurable = configurable;
            // Written to the field, not through a setter, so that assigning IsEnabled here does
            // not start enable or disable again.
            this.isTicked = ticked;

            // Status only notifies when it changes, so this call is what refreshes IsEnabled,
            // IsConfigurable and the derived visibilities when only tick or configurability
            // changed.
            this.NotifyAllPropertiesChanged();
        }

        public void ShowRemoteAccessHelp()
        {
            this.helpService.ShowHelp(this, HelpId.RemoteAccess);
        }

        /// <summary>
        /// Every time the row is loaded, the status is checked with no cancellation.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            await this.CheckStatusAsync(CancellationToken.None);
        }
        
        public async Task CheckStatusAsync(CancellationToken ct)
        {
            // While Status is Configuring, CheckingStatus or CheckingConnectivity, a check is
            // already running and the call returns without doing anything.
            if (this.Status != AcapStatus.Configuring
                 && this.Status != AcapStatus.CheckingStatus
                 && this.Status != AcapStatus.CheckingConnectivity)
            {
                // Reports CheckingStatus with the box unticked and not configurable, so the user
                // cannot toggle the camera while the status is being read.
                this.UpdateControlAndNotifyStatus(false, false, AcapStatus.CheckingStatus);
                await this.RefreshWithConnectivityAsync(ct);
            }
        }

        #endregion

        #region Non-Public Functions

        /// <summary>
        /// Only turns the link on; it never collapses it, so callers reset it to Collapsed first
        /// when a fresh decision is needed.
        /// </summary>
        private void UpdateStatusAsLinkVisibility(AcapStatus status)
        {
            // When statuses which should have a hyperlink shown instead of message text
            if (status == AcapStatus.NotSupported
                || status == AcapStatus.WaitingToBeConfigured
                || status == AcapStatus.UpnpConnected
                || status == AcapStatus.NoConnectivity
                || status == AcapStatus.NoInternetConnection)
            {
                this.StatusAsLinkVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Enable flow: report Configuring, stop with NoInternetConnection or UpnpConnected when
        /// UPnP rules it out, otherwise bring the application to a running state and then test
        /// connectivity, or report WaitingToBeConfigured on failure.
        /// </summary>
        private Task EnableRemoteAccessAsync(CancellationToken ct)
        {
            return Log.Context(async () =>
                {
                    Log.Info(
                        "ControlEvent - Enable Remote Access for camera {0}", 
                        this.camera);

                    // This is necessary to make sure that link is turned off when starting to configure ACAP.
                    this.StatusAsLinkVisibility = Visibility.Collapsed;
                    // Reported as unticked and not configurable so the check box cannot be toggled
                    // again while configuring.
                    this.UpdateControlAndNotifyStatus(false, false, AcapStatus.Configuring);

                    bool isUpnpConnected;
                    try
                    {
                        isUpnpConnected = await this.upnpService.IsCameraUpnpConnectedAsync(this.camera, ct);
                    }
                    catch (RemoteAccessException e)
                    {
                        Log.Warn("Could not get whether UPnP is enabled. {0}. {1}", e, this.camera);

                        // if get information about Upnp fails, it must be because there is no
                        // internet connection, or not possible to connect to the camera.
                        this.UpdateControlAndNotifyStatus(false, true, AcapStatus.NoInternetConnection);
                        return;
                    }

                    // if UPnP connected, a Remote Access connection can not be configured.
                    if (isUpnpConnected)
                    {
                        Log.Info(
                            "Remote access cannot be installed and configured since camera is UPnP connected.Camera need to be locally accessible. {0}",
                            this.camera);
                        // Not configurable: the camera must be reached locally before remote
                        // access can be set up.
                        this.UpdateControlAndNotifyStatus(false, false, AcapStatus.UpnpConnected);
                        return;
                    } 
                    
                    // True only when the per-status handler reports a running or successfully
                    // configured application.
                    var isConfigured = await this.TryEnableRemoteAccessAsync(ct);

                    if (isConfigured)
                    {
                        // Not awaited: the UPnP switch-off runs alongside the connectivity check
                        // that follows.
                        this.DisableUpnpAsync(ct).FailOnFaulted();
                        await this.CheckRemoteAccessConnectivityAsync(ct);
                    }
                    else
                    {
                        // Ticked and configurable with WaitingToBeConfigured, so the row shows the
                        // error link and the user can retry.
                        this.UpdateControlAndNotifyStatus(true, true, AcapStatus.WaitingToBeConfigured);
                    }
                });
        }

        /// <summary>
        /// Reads the current status and picks a handler; any status other than Running, Stopped,
        /// NotInstalled or WaitingToBeConfigured counts as failure.
        /// </summary>
        private async Task<bool> TryEnableRemoteAccessAsync(CancellationToken ct)
        {
            // if ACAP is installed but do not have correct credentials, then it must be re-configured.
            var status = await this.acapStatusService.GetStatusAsync(this.camera, ct);
            switch (status)
            {
                case AcapStatus.Running:
                    return await this.HandleRunningStatusAsync(ct);

                case AcapStatus.Stopped:
                    return await this.HandleStoppedStatusAsync(ct);

                case AcapStatus.NotInstalled:
                    return await this.HandleNotInstalledStatusAsync(ct);

                case AcapStatus.WaitingToBeConfigured:
                    return await this.HandleWaitingToBeConfiguredStatusAsync(ct);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Start is issued even though the application reports Running; Ok or Running afterwards
        /// counts as success.
        /// </summary>
        private async Task<bool> HandleRunningStatusAsync(CancellationToken ct)
        {
            // Try to activate and wait for status to change and then
            // continue to check the status, even if status is not expected.
            var afterStartStatus = await this.acapStartStopService.StartAsync(this.device, ct);
            return afterStartStatus == AcapStatus.Ok || afterStartStatus == AcapStatus.Running;
        }

        private async Task<bool> HandleStoppedStatusAsync(CancellationToken ct)
        {
            // The application need to be activated.
            var afterStartStatus = await this.acapStartStopService.StartAsync(this.device, ct);
            // The outcome is decided by this status from the start request; the install steps
            // below can only turn it into a failure, never into success.
            var status = afterStartStatus;

            // On some cameras there is a delay from the request until the application is really running.
            // Due to this, wait some time first to see which application is running. It might be outdated.
            await Task.Delay(this.remoteAccessAcapStartupDelay.Delay, ct);

            // Checked after the delay so the version read is that of the application actually
            // running.
            var remoteAccessAcapNeedsUpdate = await this.NeedToUpgradeRemoteAccessAcapAsync(ct);
            if (remoteAccessAcapNeedsUpdate)
            {
                Log.Info("Reinstalling Remote Access ACAP");

                // Need to remove ACAP and then reinstall to get correct bundled version installed.
                await this.acapUploadRemoveService.RemoveAsync(this.device, ct);

                var result = await this.acapInstallService.InstallConfigureAcapAsync(this.camera, ct);
                // After a reinstall only Successfully is accepted; AlreadyInstalled or any other
                // result counts as failure.
                if (result != RemoteAccessInstallationResult.Successfully)
                {
                    return false;
                }
            }
            else
            {
                // Since camera changes might have been made in advance, Install and Configure the camera
                // according to the need. This also enables the application is also running before return.
                var result = await this.acapInstallService.InstallConfigureAcapAsync(this.camera, ct);
                // Here only OnetimeSetupNotReady and Failed count as failure, so AlreadyInstalled
                // lets the flow continue.
                if (result == RemoteAccessInstallationResult.OnetimeSetupNotReady 
                    || result == RemoteAccessInstallationResult.Failed)
                {
                    return false;
                }
            }

            // Started is accepted here in addition to Ok and Running, because the application may
            // still be coming up when the start request returns.
            return status == AcapStatus.Ok || status == AcapStatus.Running || status == AcapStatus.Started;
        }

        private async Task<bool> HandleNotInstalledStatusAsync(CancellationToken ct)
        {
            var result = await this.acapInstallService.InstallConfigureAcapAsync(this.camera, ct);
            // AlreadyInstalled is accepted as well, since the application was already on the
            // camera by the time the install ran.
            return result == RemoteAccessInstallationResult.Successfully || result == RemoteAccessInstallationResult.AlreadyInstalled;
        }

        private async Task<bool> HandleWaitingToBeConfiguredStatusAsync(CancellationToken ct)
        {
            var result = await this.acapInstallService.ConfigureAcapAsync(this.camera, ct);
            // Only Successfully counts; every other configuration result makes the caller report
            // WaitingToBeConfigured.
            return result == RemoteAccessInstallationResult.Successfully;
        }

        /// <summary>
        /// Returns whether the Remote Access ACAP installed on the camera needs to be updated. This is done
        /// by comparing the installed ACAP's version with the one bundled with the application.
        /// If the installed ACAP is older. An update is required.
        /// </summary>
        /// <param name="ct">Used to interrupt operation.</param>
        /// <returns>If the Remote Access Acap needs updating or not.</returns>
        private async Task<bool> NeedToUpgradeRemoteAccessAcapAsync(CancellationToken ct)
        {
            try
            {
                var certificates = await this.certificateDataService.GetStoredCertificatesAsync(ct);
                var acapVersion = await this.acapVersionService.GetVersionAsync(this.camera, certificates, ct);
                var characteritics =
                    await this.acapCharacteristicsLookup.GetAcapCharacteristicsAsync(this.camera, ct);

                var bundledAcapVersion = characteritics.BundledRemoteAccessApplicationVersion;
                // Any major difference, or a lower minor, triggers an upgrade: installed 2.3
                // against bundled 2.5 upgrades, 3.0 against 2.5 upgrades, while 2.7 against 2.5
                // does not; the build number is not compared.
                if (acapVersion.Major != bundledAcapVersion.Major || acapVersion.Minor < bundledAcapVersion.Minor)
                {
                    return true;
                }
            }
            catch (VapixException ve)
            {
                Log.Warn("Error getting parameters for the acap characteristics {0}. {1}", this.camera, ve);
            }
            catch (TelvonexWebException awe)
            {
                Log.Info(
                    "Remote Access ACAP version could not be fetched for: {0}.\r\nThis may happen if the ACAP hasn't been able to connect yet.\r\n{1}",
                    this.camera,
                    awe.Message);
            }
            catch (CertificateException ce)
            {
                Log.Warn("Remote Access ACAP version could not be fetched for: {0}, {1}", this.camera, ce);
            }

            // Reached when versions match closely enough or could not be read.
            return false;
        }

        /// <summary>
        /// Disable flow: collapse the link, ask the warning service, which also gets whether the
        /// camera is remote, and only on consent report Disabling, stop the application and re-read
        /// the status; if declined, nothing is reported.
        /// </summary>
        private Task DisableRemoteAccessAsync(CancellationToken ct)
        {
            return Log.Context(async () =>
                {
                    {
                        Log.Info(
                            "ControlEvent - Disable Remote Access for camera {0}",
                            this.camera);
                        this.StatusAsLinkVisibility = Visibility.Collapsed;
                        if (this.remoteAccessWarningService.DisableRemoteAccess(this, this.IsRemote))
                        {
                            this.UpdateControlAndNotifyStatus(false, false, AcapStatus.Disabling);

                            // Set to stop first to get feedback on the process.
                            await this.acapStartStopService.StopAsync(this.device, ct);

                            // Refresh the status of the camera to reflect the true status of stopping.
                            await this.RefreshAsync(ct);
                        }                        
                    }
                });
        }

        /// <summary>
        /// Re-reads the status and, only when the application is Running, tests connectivity and
        /// reports Running or NoConnectivity with the box ticked and configurable.
        /// </summary>
        private async Task CheckRemoteAccessConnectivityAsync(CancellationToken ct)
        {
            await this.RefreshAsync(ct);

            // Status needs to be running to test the connectivity
            if (this.Status == AcapStatus.Running)
            {
                // The in-progress state is reported before the test so the progress indicator
                // shows while it runs.
                this.UpdateControlAndNotifyStatus(false, false, AcapStatus.CheckingConnectivity);

                if (await this.acapConnectionService.TestConnectivityAsync(this.camera, ct, 6))
                {
                    this.UpdateControlAndNotifyStatus(true, true, AcapStatus.Running);
                }
                else
                {
                    this.UpdateControlAndNotifyStatus(true, true, AcapStatus.NoConnectivity);
                }
            }
        }

        private async Task DisableUpnpAsync(CancellationToken ct)
        {
            // Disable Upnp to avoid warning when configuring Remote Access Connection,
            // Since the ACAP is communicating locally during this stage.
            if (await this.upnpService.IsUpnpEnabledAsync(this.camera, ct))
            {
                await this.upnpService.DisableUpnpAsync(this.camera, ct);
            }
        }

        /// <summary>
        /// Used by CheckStatusAsync; the same sequence as CheckRemoteAccessConnectivityAsync, where
        /// any status other than Running stays as RefreshAsync reported it.
        /// </summary>
        private async Task RefreshWithConnectivityAsync(CancellationToken ct)
        {
            await this.RefreshAsync(ct);

            // Status needs to be running to test the connectivity
            if (this.Status == AcapStatus.Running)
            {
                this.UpdateControlAndNotifyStatus(false, false, AcapStatus.CheckingConnectivity);

                if (await this.acapConnectionService.TestConnectivityAsync(this.camera, ct, 6))
                {
                    this.UpdateControlAndNotifyStatus(true, true, AcapStatus.Running);
                }
                else
                {
                    this.UpdateControlAndNotifyStatus(true, true, AcapStatus.NoConnectivity);
                }
            }
        }

        /// <summary>
        /// Reads the status from the camera, assigns it directly, then reports tick and
        /// configurability per status: Running gives (true, true), Stopped and NotInstalled give
        /// (false, true), and unlisted statuses give (false, false).
        /// </summary>
        private async Task RefreshAsync(CancellationToken ct)
        {
            // Set this to collapsed as a general rule. UpdateStatusAsLinkVisibility changes this back.
            this.StatusAsLinkVisibility = Visibility.Collapsed;

            var status = await this.acapStatusService.GetStatusAsync(this.camera, ct);
            // Assigned directly, not only through the callback, so the switch below and the
            // Running check in the callers see the fresh value right away.
            this.Status = status;

            switch (this.Status)
            {
                case AcapStatus.Running:
                    this.UpdateControlAndNotifyStatus(true, true, AcapStatus.Running);
                    break;

                case AcapStatus.Stopped:
                    this.UpdateControlAndNotifyStatus(false, true, AcapStatus.Stopped);
                    break;

                case AcapStatus.NotInstalled:
                    this.UpdateControlAndNotifyStatus(false, true, AcapStatus.NotInstalled);
                    break;

                // WaitingToBeConfigured is refined into UpnpConnected or NoInternetConnection when
                // one of those explains why configuration has not happened.
                case AcapStatus.WaitingToBeConfigured:
                    try
                    {
                        var isUpnpConnected = await this.upnpService.IsCameraUpnpConnectedAsync(this.camera, ct);
                        if (isUpnpConnected)
                        {
                            // Not configurable, matching the UpnpConnected report from the enable
                            // flow.
                            this.UpdateControlAndNotifyStatus(false, false, AcapStatus.UpnpConnected);
                            break;
                        }
                    }
                    catch (RemoteAccessException)
                    {
                        // If the program can not connect to camera without internet, exception is thrown.
                        // This must mean there is no connection to the remote access service.
                        this.UpdateControlAndNotifyStatus(true, true, AcapStatus.NoInternetConnection);
                        break;
                    }

                    // For Remote Access, waiting is the same as stopped
                    this.UpdateControlAndNotifyStatus(true, true, AcapStatus.WaitingToBeConfigured);
                    break;

                default:
                    // For Remote Access, AcapStatus not expected are forwarded and handled locally.
                    this.UpdateControlAndNotifyStatus(false, false, this.Status);
                    break;
            }
        }

        /// <summary>
        /// Updates control and notifies status when AcapStatus is changed.
        /// </summary>
        /// <param name="ticked">Should the gui check mark be enabled.</param>
        /// <param name="configurable">Should the gui camera be configurable or not.</param>
        /// <param name="status">The furthest the ACAP has gotten.</param>
        private void UpdateControlAndNotifyStatus(bool ticked, bool configurable, AcapStatus status)
        {
            // The only place the async flows report state; what the callback then does with the
            // values is decided by whoever created this view model.
            this.notifyStatusChangedAction(ticked, configurable, status);
        }

        #endregion
    }
}

/*
 * View model for a camera's network-share storage panel. It derives status text, user name, size,
 * path and panel visibility from a StorageConfiguration and the StorageStatus given at
 * construction. ConnectNetworkShareCommand runs the add-network-share wizard for this one camera.
 * When the wizard is confirmed, the view model replaces StorageConfiguration with one built from
 * the chosen share and executes the OK command from the parameters. It then raises change
 * notification for all properties so that every computed value is read again.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;

    using global::CameraCompanion.Cameras;
    using global::CameraCompanion.Components.SetupWizard.StorageSetup;
    using global::CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard;
    using global::CameraCompanion.Configuration.ConfigurationTasks;
    using global::CameraCompanion.Devices.Storage;
    using global::CameraCompanion.Devices.Storage.NetworkAttachedStorage;
    using global::CameraCompanion.Devices.Storage.NetworkShares.Wizard;
    using global::CameraCompanion.Properties;
    using global::CameraCompanion.SetupWizard;

    internal class NetworkShareControlViewModel
        : ViewModelBase,
        INetworkShareControlViewModel
    {
        /// <summary>
        /// Divisor applied to Disk.TotalSize before formatting; for example, a TotalSize of
        /// 64000000 is passed on as 64.
        /// </summary>
        private const int GigabyteDivider = 1000000;

        private readonly INasService nasService;

        private readonly IViewService viewService;

        /// <summary>
        /// Set only at construction, so a NetworkShareCameraDatabaseError status keeps StatusText
        /// and IsConfigurationOk in the error state even after ConnectNetworkShare replaces
        /// StorageConfiguration.
        /// </summary>
        private readonly StorageStatus storageStatus;

        private readonly string firmwareVersion;

        private readonly bool hasPirSupport;

        private readonly bool isMultiplePortDevice;

        private readonly bool isMultipleViewDevice;

        private readonly string modelName;

        private readonly Camera camera;

        /// <summary>
        /// Executed with true only after the wizard dialog returns true and the share has been
        /// applied.
        /// </summary>
        private readonly System.Windows.Input.ICommand commandOk;

        /// <summary>
        /// Turns the camera description built in OpenConnectNetworkShareDialog into the wizard's
        /// camera item.
        /// </summary>
        private readonly Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider;

        /// <summary>
        /// Builds the wizard dialog view model from the list of cameras that the share will be
        /// added to.
        /// </summary>
        private readonly Func<IEnumerable<IWizardStorageCameraViewModel>, IAddNetworkShareWizardDialogViewModel> addNetworkShareWizardProvider;

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.ReadabilityRules",
            "SA1118:ParameterMustNotSpanMultipleLines",
            Justification = "Suppressing rule to avoid creation of new class for provider func.")]
        public NetworkShareControlViewModel(
            NetworkShareViewModelParameters parameters,
            IViewService viewService,
            INasService nasService,
            Func<WizardCamera, IWizardStorageCameraViewModel> wizardStorageCameraViewModelProvider,
            Func<IEnumerable<IWizardStorageCameraViewModel>, IAddNetworkShareWizardDialogViewModel> addNetworkShareWizardProvider)
        {
            this.viewService = viewService;
            this.nasService = nasService;
            // The troubleshooting command is bound directly to the view, so it is required up
            // front. The device facts and the camera are copied so the wizard can describe the
            // camera later.
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(parameters.TroubleshootingCommand, nameof(parameters.TroubleshootingCommand));
            this.wizardStorageCameraViewModelProvider = wizardStorageCameraViewModelProvider;
            this.addNetworkShareWizardProvider = addNetworkShareWizardProvider;
            this.storageStatus = parameters.StorageStatus;
            this.StorageConfiguration = parameters.StorageConfiguration;
            this.ConnectNetworkShareCommand = new RelayCommand(this.OpenConnectNetworkShareDialog);
            this.TroubleshootingCommand = parameters.TroubleshootingCommand;
            this.camera = parameters.Camera;
            this.storageStatus = parameters.StorageStatus;
            this.isMultipleViewDevice = parameters.IsMultipleViewDevice;
            this.hasPirSupport = parameters.HasPirSupport;
            this.modelName = parameters.ModelName;
            this.isMultiplePortDevice = parameters.IsMultiplePortDevice;
            this.firmwareVersion = parameters.FirmwareVersion;
            this.commandOk = parameters.OkCommand;
        }

        public System.Windows.Input.ICommand ConnectNetworkShareCommand { get; private set; }
        
        public System.Windows.Input.ICommand TroubleshootingCommand { get; private set; }

        public StorageConfiguration StorageConfiguration { get; private set; }

        /// <summary>
        /// Always the inverse of HasNetworkShareVisibility; exactly one of the two panels is shown.
        /// </summary>
        public System.Windows.Visibility NoNetworkShareVisibility
        {
            get
            {
                return this.IsNetworkShareInformationAvailable() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public System.Windows.Visibility HasNetworkShareVisibility
        {
            get
            {
                return this.IsNetworkShareInformationAvailable() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The checks run in a fixed order. A missing configuration comes first. Next is share info
        /// with no disk yet, which yields the ok-to-install text. The database-error status
        /// follows, and only after that is the disk's own status converted, so a database error
        /// never reaches the converter.
        /// </summary>
        public string StatusText
        {
            get
            {
                if (this.StorageConfiguration == null)
                {
                    return Resources.StorageDialogViewModel_StatusDiskNotAvailable;
                }

                if (this.StorageConfiguration.Disk == null && this.StorageConfiguration.NetworkShareInfo != null)
                {
                    // Initial state with no NAS attached.
                    return Resources.StorageDialogViewModel_OkToInstall;
                }

                // Reached only when a disk exists or no share info exists, since the previous
                // branch returns for share info without a disk.
                if (this.storageStatus == StorageStatus.NetworkShareCameraDatabaseError)
                {
                    return Resources.StorageDialogViewModel_StatusDiskDatabaseError;
                }

                return StorageStatusTextConverter.GetStatusText(this.StorageConfiguration.Disk);
            }
        }

        /// <summary>
        /// Compares text, so any status other than the exact DiskStatusOk resource is shown as a
        /// link, including the ok-to-install and not-available texts.
        /// </summary>
        public bool ShowStatusAsLink
        {
            get { return this.StatusText != Resources.StorageDialogViewModel_DiskStatusOk; }
        }

        /// <summary>
        /// Prefers the installed NetworkShare's user name over the pending NetworkShareInfo one,
        /// and falls back to an empty string when neither is present.
        /// </summary>
        public string UserName
        {
            get
            {
                if (this.StorageConfiguration != null)
                {
                    if (this.StorageConfiguration.NetworkShare != null)
                    {
                        return this.StorageConfiguration.NetworkShare.UserName;
                    }

                    if (this.StorageConfiguration.NetworkShareInfo != null)
                    {
                        return this.StorageConfiguration.NetworkShareInfo.UserName;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// A size is shown only for a disk whose status is Active; every other state, or a missing
        /// disk, yields an empty string.
        /// </summary>
        public string StorageSize
        {
            get
            {
                if (this.StorageConfiguration != null &&
                    this.StorageConfiguration.Disk != null &&
                    this.StorageConfiguration.Disk.Status == Telvonex.Vapix.Disks.DiskConnectionStatus.Active)
                {
                    return this.FormatNetworkShareStorageText();
                }

                return string.Empty;
            }
        }

        public string Path
        {
            get
            {
                if (this.StorageConfiguration == null)
                {
                    return null;
                }

                return this.StorageConfiguration.Path;
            }
        }

        /// <summary>
        /// Raises change notification for every property, because all displayed values are computed
        /// on read rather than stored.
        /// </summary>
        public void NotifySelected()
        {
            this.NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// A database error always fails. Otherwise the check passes when share info is present or
        /// the configuration reports it can repair itself. For example, a null StorageConfiguration
        /// without an error status returns false.
        /// </summary>
        public bool IsConfigurationOk()
        {
            bool isNetworkShareInstalled = this.StorageConfiguration != null &&
                                           this.StorageConfiguration.NetworkShareInfo != null;
            bool isNetworkShareDatabaseError = this.storageStatus == StorageStatus.NetworkShareCameraDatabaseError;

            return !isNetworkShareDatabaseError &&
                   (isNetworkShareInstalled ||
                    (this.StorageConfiguration != null && this.StorageConfiguration.CanBeRepairedAutomatically()));
        }

        /// <summary>
        /// Builds one WizardCamera from the camera and the stored device facts, wraps it in a
        /// single-item list, and shows the wizard modally with this view model as owner.
        /// </summary>
        private void OpenConnectNetworkShareDialog()
        {
            Log.Info("ControlEvent - Opening the network share dialog.");
            var cameraToAdd = this.wizardStorageCameraViewModelProvider(
                new WizardCamera(
                    this.camera.Name,
                    this.camera.Address,
                    this.camera.Port,
                    this.camera.SerialNumber,
                    this.camera.Credentials,
                    this.camera.VideoSourceIndex,
                    this.modelName,
                    this.hasPirSupport,
                    this.isMultiplePortDevice,
                    this.isMultipleViewDevice,
                    this.firmwareVersion,
                    string.Empty,
                    false)); 
            var dialog = this.addNetworkShareWizardProvider(new List<IWizardStorageCameraViewModel> { cameraToAdd });

            var dialogResult = this.viewService.ShowDialog<AddNetworkShareWizardDialog>(this, dialog);

            // ShowDialog returns a nullable bool, so only an explicit true applies the share;
            // false or null leaves the configuration unchanged.
            if (dialogResult == true)
            {
                // The wizard's share information is looked up by this camera's serial number,
                // matching the single camera passed in.
                this.ConnectNetworkShare(dialog.GetShareInformation(this.camera.SerialNumber));
                this.commandOk.Execute(true);
            }

            // Runs whatever the dialog outcome, so bound values are refreshed even after a cancel.
            this.NotifyAllPropertiesChanged();
        }

        private string FormatNetworkShareStorageText()
        {
            return StorageStatusTextConverter.FormatStorageSize(this.StorageConfiguration.Disk.TotalSize / GigabyteDivider);
        }

        /// <summary>
        /// The &amp;&amp; operators bind tighter than ||. The result is true for share info with no
        /// disk yet, or for any disk whose status is not Unavailable; a null configuration gives
        /// false.
        /// </summary>
        private bool IsNetworkShareInformationAvailable()
        {
            if (this.StorageConfiguration == null)
            {
                return false;
            }

            return this.StorageConfiguration.Disk == null && this.StorageConfiguration.NetworkShareInfo != null
                   || this.StorageConfiguration.Disk != null
                       && this.StorageConfiguration.Disk.Status != Telvonex.Vapix.Disks.DiskConnectionStatus.Unavailable;
        }

        /// <summary>
        /// Uses the NAS service's cached result for the share's address to decide whether automatic
        /// storage assignment is supported, then replaces the configuration wholesale.
        /// </summary>
        private void ConnectNetworkShare(NetworkShareInfo networkShareInfo)
        {
            Log.Info("A network share with path {0} will be added to camera {1}.", networkShareInfo.Path, this.camera);
            bool supportsAutoStorageAssignment = this.nasService.IsAutoConfigurableNasFromCache(networkShareInfo.Address);
            this.StorageConfiguration = new StorageConfiguration(networkShareInfo, supportsAutoStorageAssignment);

            this.NotifyAllPropertiesChanged();
        }
    }
}

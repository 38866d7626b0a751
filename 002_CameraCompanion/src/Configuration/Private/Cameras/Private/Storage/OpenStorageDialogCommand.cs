/*
 * Async command that opens the storage dialog for one camera. The constructor registers it as a
 * configuration observer for that camera. Each update caches the selected storage configuration,
 * device facts and status, and CanExecute and ExecuteAsync read that cached state. ExecuteAsync
 * loads all storage configurations behind a progress dialog and builds the dialog view model from
 * them plus the cached state. On OK it saves either the network share or the SD card
 * configurations through the configuration service.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    using System.Threading.Tasks;

    using global::Telvonex.Core.Logging;
    using global::Telvonex.UI.Mvvm;

    using global::CameraCompanion.Cameras;
    using global::CameraCompanion.Components.Configuration.Cameras.Storage;
    using global::CameraCompanion.Components.Progress;
    using global::CameraCompanion.Configuration.ConfigurationTasks;
    using global::CameraCompanion.Devices.Storage;
    using global::CameraCompanion.Properties;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class OpenStorageDialogCommand
        : global::Common.Commands.AsyncCommandBase,
        IOpenStorageDialogCommand,
        ICameraConfigurationObserver
    {
        private readonly IProgressService progressService;

        private readonly IViewService viewService;

        private readonly ICameraConfigurationService cameraConfigurationService;

        private readonly IStorageConfigurationRetriever storageConfigurationRetriever;

        private readonly ICameraConfigurationAdapterService cameraConfigurationAdapterService;

        private readonly Func<StorageDialogViewModelParameters, IStorageDialogViewModel> storageDialogViewModelProvider;

        private readonly Camera camera;

        private readonly IViewModelBase hostViewModel;

        /// <summary>
        /// Fields from here on are written only by CameraConfigurationUpdated and read when the
        /// dialog opens.
        /// </summary>
        private StorageConfiguration selectedStorageConfiguration;

        /// <summary>
        /// Updated only when the selected configuration is non-null, so it keeps the last value
        /// when the selection becomes null.
        /// </summary>
        private int? cleanupMaxAgeDays;

        private string modelName;

        private bool isMultiplePortDevice;

        private bool isMultipleViewDevice;

        private bool hasPirSupport;

        private StorageStatus storageStatus;

        private string firmwareVersion;

        private ConfigurationStatus configurationStatus;

        public OpenStorageDialogCommand(
            OpenStorageDialogCommandParameters parameters,
            IProgressService progressService,
            IViewService viewService,
            ICameraConfigurationService cameraConfigurationService,
            IStorageConfigurationRetriever storageConfigurationRetriever,
            ICameraConfigurationAdapterService cameraConfigurationAdapterService,
            Func<StorageDialogViewModelParameters, IStorageDialogViewModel> storageDialogProvider)
        {
            this.progressService = progressService;
            this.viewService = viewService;
            this.cameraConfigurationService = cameraConfigurationService;
            this.storageConfigurationRetriever = storageConfigurationRetriever;
            this.cameraConfigurationAdapterService = cameraConfigurationAdapterService;
            this.storageDialogViewModelProvider = storageDialogProvider;

            this.hostViewModel = parameters.HostViewModel;
            this.camera = parameters.Camera;

            // Registering here means updates for this camera start arriving immediately and fill
            // the cached fields before the command is used.
            cameraConfigurationService.RegisterConfigurationObserver(this.camera, this);
        }

        /// <summary>
        /// Every configuration for the camera's serial number must have a known storage status and
        /// must not be loading, and the cached status must be Ok. An empty sequence passes the All
        /// check, which leaves only the cached status deciding.
        /// </summary>
        public override bool CanExecute(object parameter = null)
        {
            return this.cameraConfigurationAdapterService.GetCameraConfigurations(this.camera.SerialNumber).All(
                config => config.StorageStatus != StorageStatus.Unknown &&
                          config.Status != ConfigurationStatus.Loading)
                   && this.configurationStatus == ConfigurationStatus.Ok;
        }

        public override async Task ExecuteAsync(object parameter = null)
        {
            Log.Info("ControlEvent - Opening storage dialog.");
            IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations;

            try
            {
                // The retrieval task is started first and handed to the progress dialog, which
                // awaits it and shows the given titles and error text.
                var storageConfigTask = this.storageConfigurationRetriever.GetStorageConfigurationsAsync(this.camera);

                storageConfigurations =
                    await this.progressService.ShowProgressDialogAsync(
                        this.hostViewModel, 
                        storageConfigTask, 
                        Resources.StorageSettings_ProgressTitle, 
                        Resources.StorageSettings_Progress, 
                        Resources.StorageSettings_CouldNotGetCameraConfiguration);
            }
            catch (StorageConfigurationException ex)
            {
                // On failure the command logs, starts a configuration refresh without awaiting it,
                // and returns without opening the dialog.
                Log.Warn(
                        "Failed to retrieve storage configurations for camera {0}, Error {1}.",
                        this.camera,
                        ex);

                this.cameraConfigurationService.RefreshConfigurationAsync(this.camera).FailOnFaulted();
                return;
            }
            catch (Telvonex.Vapix.VapixException ex)
            {
                // Handled the same way as a StorageConfigurationException.
                Log.Warn(
                    "Failed to retrieve storage configurations for camera {0}, Error {1}.",
                    this.camera,
                    ex);

                this.cameraConfigurationService.RefreshConfigurationAsync(this.camera).FailOnFaulted();
                return;
            }

            // Falls back to the first key of the retrieved dictionary when no selection has been
            // cached; an empty dictionary gives null.
            var parameters = new StorageDialogViewModelParameters(
                storageConfigurations,
                this.selectedStorageConfiguration ?? storageConfigurations.Keys.FirstOrDefault(),
                this.cleanupMaxAgeDays,
                this.camera,
                this.modelName,
                this.isMultiplePortDevice,
                this.isMultipleViewDevice,
                this.hasPirSupport,
                this.storageStatus,
                this.firmwareVersion);
            var storageDialogViewModel = this.storageDialogViewModelProvider(parameters);

            // Only an explicit true saves anything; false or null leaves the camera unchanged.
            var okClicked = this.viewService.ShowDialog<StorageDialog>(this.hostViewModel, storageDialogViewModel);

            if (okClicked == true)
            {
                // The network share is checked first, so if both flags are set only the network
                // share configuration is saved; if neither is set, nothing is saved.
                if (storageDialogViewModel.IsNetworkShareSelected)
                {
                    await this.cameraConfigurationService.SetNetworkShareStorageConfigurationAsync(
                        storageDialogViewModel.NetworkShareConfiguration,
                        this.camera);
                }
                else if (storageDialogViewModel.IsSDCardSelected)
                {
                    var sdConfigurations = storageDialogViewModel.GetSDCardStorageConfigurations();
                    await this.cameraConfigurationService.SetSDCardStorageConfigurationsAsync(sdConfigurations);
                }
            }
        }

        /// <summary>
        /// Updates for other cameras are ignored, because each command instance tracks only its own
        /// camera.
        /// </summary>
        public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
        {
            if (cameraConfiguration.Camera.Id == this.camera.Id)
            {
                Telvonex.Core.Contracts.Parameter.RequiresNotNull(cameraConfiguration, "cameraConfiguration");

                this.selectedStorageConfiguration = cameraConfiguration.SelectedStorageConfiguration;

                if (this.selectedStorageConfiguration != null)
                {
                    this.cleanupMaxAgeDays = this.selectedStorageConfiguration.CleanUpMaxAgeForDisk;
                }

                this.modelName = cameraConfiguration.ModelName;
                this.isMultiplePortDevice = cameraConfiguration.IsMultiplePortDevice;
                this.isMultipleViewDevice = cameraConfiguration.IsMultipleViewDevice;
                this.hasPirSupport = cameraConfiguration.HasPirSupport;
                this.storageStatus = cameraConfiguration.StorageStatus;
                this.firmwareVersion = cameraConfiguration.FirmwareVersion;
                this.configurationStatus = cameraConfiguration.Status;
            }
        }
    }
}

/*
 * Exposes a camera's configuration status and storage status for display. Update copies both from
 * a camera configuration and then raises change notifications for every property, so the text and
 * error flags computed from them refresh together. Setting Status also asks the command manager to
 * re-query command availability. The two commands are built once, from actions passed in at
 * construction.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Status
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Input;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;

    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Components.Configuration.Cameras;
    using CameraCompanion.Properties;

    /// <summary>
    /// Viewmodel of camera status.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "There is no point in Disposing this.")]
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The page should be displayed even if 3rd party library cannot load the camera's information.")]
    internal class StatusViewModel : ViewModelBase, IStatusViewModel
    {
        private readonly ICommandManagerService commandManagerService;

        /// <summary>
        /// A plain field that raises no notification of its own. Bindings see a new value only
        /// through the notify-all call in Update.
        /// </summary>
        private StorageStatus storageStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusViewModel" /> class.
        /// </summary>
        /// <param name="parameters">
        /// The parameters to inject.
        /// </param>
        public StatusViewModel(StatusViewModelParameters parameters, ICommandManagerService commandManagerService)
        {
            // Only the parameters object is checked for null; the command manager service is
            // stored as given.
            Parameter.RequiresNotNull(parameters);

            this.commandManagerService = commandManagerService;

            this.OpenStorageDialogCommand = new RelayCommand(parameters.SelectCameraAndOpenStorageDialogAction);
            this.RepairConfigurationErrorCommand = new RelayCommand(parameters.RepairConfigurationErrorAction);
        }

        /// <summary>
        /// Gets the select camera and open storage dialog command.
        /// </summary>
        public ICommand OpenStorageDialogCommand { get; private set; }

        public ICommand RepairConfigurationErrorCommand { get; private set; }

        public ConfigurationStatus Status
        {
            get
            {
                return this.Get<ConfigurationStatus>();
            }

            private set
            {
                this.Set(value);
                // Runs after every store, so bound commands re-evaluate whether they can execute
                // once the status changes.
                this.commandManagerService.InvalidateRequerySuggested();
            }
        }

        public string CameraStatusText
        {
            get
            {
                // Loading shows empty text. ConfigurationNeedsUpdate shares the ConfigurationError
                // text. Any value not listed logs a warning and shows empty text.
                switch (this.Status)
                {
                    case ConfigurationStatus.Ok:
                        return Resources.ConfigurationStatus_Ok;
                    case ConfigurationStatus.InvalidCredentials:
                        return Resources.ConfigurationStatus_InvalidCredentials;
                    case ConfigurationStatus.NoContact:
                        return Resources.SearchStatus_NoContact;
                    case ConfigurationStatus.Loading:
                        return string.Empty;
                    case ConfigurationStatus.Error:
                        return Resources.ConfigurationStatus_CameraError;
                    case ConfigurationStatus.ConfigurationError:
                        return Resources.ConfigurationStatus_ConfigurationError;
                    case ConfigurationStatus.ConfigurationNeedsUpdate:
                        return Resources.ConfigurationStatus_ConfigurationError;
                    case ConfigurationStatus.Unknown:
                        return Resources.ConfigurationStatus_Unknown;
                    default:
                        Log.Warn("Unknown configuration status: {0}", this.Status);
                        return string.Empty;
                }
            }
        }

        public bool HasError
        {
            get
            {
                // Loading never counts as an error, whatever the storage state. Ok with
                // SDCardError gives true, Ok with no storage error gives false, and NoContact
                // gives true.
                return (this.Status != ConfigurationStatus.Loading) &&
                       (this.Status != ConfigurationStatus.Ok || this.HasStorageError);
            }
        }

        public bool HasStorageError
        {
            get
            {
                // Exactly these four storage values count as storage errors; every other value
                // does not.
                return this.storageStatus == StorageStatus.NetworkShareError ||
                       this.storageStatus == StorageStatus.NetworkShareCameraDatabaseError ||
                       this.storageStatus == StorageStatus.SDCardError ||
                       this.storageStatus == StorageStatus.SDCardCameraDatabaseError;
            }
        }

        public void Update(CameraConfiguration cameraConfiguration)
        {
            Parameter.RequiresNotNull(cameraConfiguration);

            Log.Info("Updating status view model with new camera configuration.");

            // Both values are stored before the notify-all call, so bindings never see a new
            // status paired with an old storage status.
            this.Status = cameraConfiguration.Status;
            this.storageStatus = cameraConfiguration.StorageStatus;

            this.NotifyAllPropertiesChanged();
        }
    }
}

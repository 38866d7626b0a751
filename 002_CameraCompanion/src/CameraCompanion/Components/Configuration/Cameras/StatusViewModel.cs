/*
 * Holds the health of one camera's configuration for display: Update copies the status and storage
 * status out of a CameraConfiguration, and every other property derives its value from those two.
 * CameraStatusText turns the status into a localized message, while HasError and HasStorageError
 * combine both values into flags. The two commands only forward to actions supplied in the
 * constructor parameters.
 */
namespace CameraCompanion.Components.Configuration.Cameras
{
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using Services.Components.Configuration.Cameras;
    using System.Windows.Input;

    public class StatusViewModel : ViewModelBase, IStatusViewModel
    {
        #region Fields

        private readonly ICommandManagerService commandManagerService;
        /// <summary>
        /// Plain field, not a notifying property, so a change to it reaches bindings only through
        /// the NotifyAllPropertiesChanged call in Update.
        /// </summary>
        private StorageStatus storageStatus;

        #endregion

        #region Constructors

        public StatusViewModel(StatusViewModelParameters parameters, ICommandManagerService commandManagerService)
        {
            Parameter.RequiresNotNull(parameters);

            this.commandManagerService = commandManagerService;
            // The commands simply wrap the caller's actions, so what opening the storage dialog or
            // repairing does is decided by whoever builds the parameters.
            OpenStorageDialogCommand = new RelayCommand(parameters.SelectCameraAndOpenStorageDialogAction);
            RepairConfigurationErrorCommand = new RelayCommand(parameters.RepairConfigurationErrorAction);
        }

        #endregion

        #region Commands

        public ICommand OpenStorageDialogCommand { get; private set; }
        public ICommand RepairConfigurationErrorCommand {get; private set; }

        #endregion

        #region Properties

        public ConfigurationStatus Status
        {
            get { return Get<ConfigurationStatus>(); }
            // Every status change asks the command manager to requery, so bound commands
            // re-evaluate whether they can run.
            private set
            {
                Set(value);
                commandManagerService.InvalidateRequerySuggested();
            }
        }

        public string CameraStatusText
        {
            get
            {
                // WrongTool and ConfigurationUpdateRequired share one message, NotConfigured shows
                // nothing, and any value not listed logs a warning and also yields an empty
                // string.
                switch (Status)
                {
                    case ConfigurationStatus.Ok:
                        return Properties.Resources.ConfigurationStatus_Ok;
                    case ConfigurationStatus.InvalidCredentials:
                        return Properties.Resources.ConfigurationStatus_InvalidCredentials;
                    case ConfigurationStatus.NoContact:
                        return Properties.Resources.SearchStatus_NoContact;
                    case ConfigurationStatus.NotConfigured:
                        return string.Empty;
                    case ConfigurationStatus.CameraError:
                        return Properties.Resources.ConfigurationStatus_CameraError;
                    case ConfigurationStatus.WrongTool:
                        return Properties.Resources.ConfigurationStatus_ConfigurationError;
                    case ConfigurationStatus.ConfigurationUpdateRequired:
                        return Properties.Resources.ConfigurationStatus_ConfigurationError;
                    case ConfigurationStatus.Unknown:
                        return Properties.Resources.ConfigurationStatus_Unknown;
                    default:
                        Log.Warn("Unknown configuration status: {0}", Status);
                        return string.Empty;
                }
            }
        }

        public bool HasError
        {
            get
            {
                // NotConfigured never counts as an error, even with a bad card. Otherwise any
                // non-Ok status is an error, and Ok is one only with a storage error; for example,
                // Ok with Locked storage gives true.
                return Status != ConfigurationStatus.NotConfigured && (Status != ConfigurationStatus.Ok || HasStorageError);
            }
        }

        public bool HasStorageError
        {
            // Only these four storage states count; any other value, including ones not named
            // here, is treated as healthy.
            get { return storageStatus == StorageStatus.NoSD || 
                    storageStatus == StorageStatus.NoAccess ||
                    storageStatus == StorageStatus.Locked ||
                    storageStatus == StorageStatus.Protected; }
        }

        #endregion

        #region Public methods

        public void Update(CameraConfiguration cameraConfiguration)
        {
            Parameter.RequiresNotNull(cameraConfiguration);

            Log.Info("Updating status view model with new camera configuration.");
            // The status goes through its setter, which also triggers the command requery.
            Status = cameraConfiguration.Status;
            storageStatus = cameraConfiguration.StorageStatus;
            // Needed because the derived properties raise no notifications of their own and
            // storageStatus is a bare field.
            NotifyAllPropertiesChanged();

        }

        #endregion
    }
}

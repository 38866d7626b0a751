/*
 * Presents the storage state of one camera to a settings view. Update copies the selected storage
 * configuration, the storage status and the configuration status from a CameraConfiguration into
 * fields, then raises change notifications for all properties. Every other property is computed
 * from those fields when it is read. Until Update is first called, both statuses hold their enum
 * defaults. EditCommand is built once in the constructor from the supplied factory, which receives
 * this view model and the camera.
 */
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix.Shares;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Configuration.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Properties;
using Common.Commands;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    internal class StorageSettingsViewModel : ViewModelBase, IStorageSettingsViewModel
    {
        private readonly IOldestRecordingHelper oldestRecordingHelper;
        private StorageStatus storageStatus;
        private ConfigurationStatus configurationStatus;
        private StorageConfiguration selectedStorageConfiguration;

        public StorageSettingsViewModel(
            Camera camera,
            System.Func<OpenStorageDialogCommandParameters, IOpenStorageDialogCommand> commandProvider,
            IOldestRecordingHelper oldestRecordingHelper)
        {
            Parameter.RequiresNotNull(camera);
            this.oldestRecordingHelper = oldestRecordingHelper;
            // The factory receives this instance together with the camera, so the command is tied
            // to this view model for its whole life.
            EditCommand = commandProvider(new OpenStorageDialogCommandParameters(this, camera));
        }

        public IAsyncCommand EditCommand { get; private set; }

        public Visibility StorageVisibility
        {
            get
            {
                // Storage details show only when the storage status is known and the configuration
                // has finished loading without error.
                return storageStatus != StorageStatus.Unknown && configurationStatus == ConfigurationStatus.Ok
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return configurationStatus != ConfigurationStatus.Loading;
            }
        }

        public string StorageStatusText
        {
            get
            {
                // While loading, and for any configuration status other than Ok, the text is empty
                // whatever the storage status.
                if (configurationStatus == ConfigurationStatus.Loading)
                {
                    return string.Empty;
                }
                if (configurationStatus != ConfigurationStatus.Ok)
                {
                    return string.Empty;
                }
                switch (storageStatus)
                {
                    // Healthy and error states of the same medium share one text, so SDCardError,
                    // for example, still reads as SD card storage.
                    case StorageStatus.SDCard:
                    case StorageStatus.SDCardError:
                    case StorageStatus.SDCardCameraDatabaseError:
                        return Resources.CameraConfiguration_StorageSD;
                    case StorageStatus.NetworkShare:
                    case StorageStatus.NetworkShareError:
                    case StorageStatus.NetworkShareCameraDatabaseError:
                        return Resources.CameraConfiguration_StorageNetworkShare;
                    case StorageStatus.NoStorage:
                        return Resources.CameraConfiguration_NoStorageLocation;
                    case StorageStatus.Unknown:
                        return string.Empty;
                    default:
                        // Any storage status not listed above shows the camera error text.
                        return Resources.ConfigurationStatus_CameraError;
                }
            }
        }

        public bool IsStorageAvailable
        {
            get
            {
                // Only the two healthy statuses count as available, whereas ExistsStorage below
                // also accepts their error variants.
                return storageStatus == StorageStatus.SDCard || storageStatus == StorageStatus.NetworkShare;
            }
        }

        public bool ExistsStorage
        {
            get { return storageStatus != StorageStatus.NoStorage && storageStatus != StorageStatus.Unknown; }
        }

        public string NetworkSharePath
        {
            get
            {
                if (selectedStorageConfiguration != null && selectedStorageConfiguration.IsNetworkShare)
                {
                    return selectedStorageConfiguration.Path;
                }

                return string.Empty;
            }
        }

        public Visibility NetworkShareVisibility
        {
            get { return NetworkSharePath.Length > 0 ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string CleanupMaxDaysText
        {
            // A value equal to 6993 selects the Maximum resource text instead of the number. A
            // null value is not equal, so it falls through to ToString, which gives an empty
            // string for a null int?.
            get { return !(CleanupMaxAgeDays == 6993) ? CleanupMaxAgeDays.ToString() : Resources.StorageSettingsViewModel_Maximum; }
        }

        public int? CleanupMaxAgeDays { get; private set; }

        public string OldestRecording { get; private set; }

        public Visibility CleanupMaxAgeDaysVisibility
        {
            get
            {
                return CleanupMaxAgeDays.HasValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsSelectedNasAutoConfigurable
        {
            get
            {
                return selectedStorageConfiguration != null && selectedStorageConfiguration.IsAutoConfigurable;
            }
        }

        public void Update(CameraConfiguration cameraConfiguration)
        {
            Parameter.RequiresNotNull(cameraConfiguration);

            Log.Info("Updating view model with new camera configuration {0}.", cameraConfiguration.Camera);
            selectedStorageConfiguration = cameraConfiguration.SelectedStorageConfiguration;
            if (selectedStorageConfiguration != null)
            {
                // The cleanup age and the oldest recording change only when a storage
                // configuration is selected; otherwise their previous values stay.
                CleanupMaxAgeDays = selectedStorageConfiguration.CleanUpMaxAgeForDisk;
                OldestRecording = oldestRecordingHelper.GetOldestRecordingString(cameraConfiguration.OldestRecording);
                Log.Info("Oldest recording is {0} for camera: {1}", OldestRecording, cameraConfiguration.Camera);
            }
            storageStatus = cameraConfiguration.StorageStatus;
            configurationStatus = cameraConfiguration.Status;
            // Notification comes last, after all fields are set, because every displayed property
            // is derived from them.
            NotifyAllPropertiesChanged();
        }

        public NetworkShare GetNetworkShare()
        {
            // Returns null when no storage configuration is selected.
            return selectedStorageConfiguration != null ? selectedStorageConfiguration.NetworkShare : null;
        }
    }
}

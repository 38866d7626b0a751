/*
 * Carries what the storage dialog needs for one camera: its storage configurations with their
 * cameras, the preselected storage, a saved retention in days, device traits and storage status.
 * All values are fixed once constructed.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    internal class StorageDialogViewModelParameters
    {
        public StorageDialogViewModelParameters(
            IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations,
            StorageConfiguration selectedStorage,
            int? cleanupMaxAgeDays,
            Camera camera,
            string modelName,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            bool hasPirSupport,
            StorageStatus storageStatus,
            string firmwareVersion)
        {
            // The map, the camera and the model name must not be null. Selected storage, retention
            // and firmware version may be null; the dialog treats a null selection as SD card when
            // one exists, and a null retention as a request for default settings.
            Parameter.RequiresNotNull(storageConfigurations);
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(modelName);
            StorageConfigurations = storageConfigurations;
            SelectedStorage = selectedStorage;
            CleanupMaxAgeDays = cleanupMaxAgeDays;
            Camera = camera;
            ModelName = modelName;
            FirmwareVersion = firmwareVersion;
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
            HasPirSupport = hasPirSupport;
            StorageStatus = storageStatus;
        }

        public string FirmwareVersion { get; private set; }

        public IDictionary<StorageConfiguration, IList<Camera>> StorageConfigurations { get; private set; }

        public StorageConfiguration SelectedStorage { get; private set; }

        /// <summary>
        /// Null means no retention was stored, so the dialog picks a default count.
        /// </summary>
        public int? CleanupMaxAgeDays { get; private set; }

        public Camera Camera { get; private set; }

        public string ModelName { get; private set; }

        public bool IsMultiplePortDevice { get; private set;}

        public bool IsMultipleViewDevice { get; private set; }

        public bool HasPirSupport { get; private set;}

        public StorageStatus StorageStatus { get; private set;}
    }
}

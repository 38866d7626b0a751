/*
 * Bundles a storage status, the available storage configurations, the selected one and an optional
 * oldest-recording time, all fixed at construction.
 */
using System;
using System.Collections.Generic;
using Telvonex.Core.Contracts;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    class StorageConfigurationInfo
    {
        /// <summary>
        /// Only the list is null-checked. The selected configuration may be null and is not checked
        /// against the list, and oldestRecording may be null.
        /// </summary>
        public StorageConfigurationInfo(StorageStatus storageStatus, IList<StorageConfiguration> storageConfigurations, StorageConfiguration selectedStorageConfiguration, DateTime? oldestRecording)
        {
            Parameter.RequiresNotNull(storageConfigurations);
            this.StorageStatus = storageStatus;
            StorageConfigurations = storageConfigurations;
            SelectedStorageConfiguration = selectedStorageConfiguration;
            OldestRecording = oldestRecording;
        }

        public StorageStatus StorageStatus { get; private set; }

        public IList<StorageConfiguration> StorageConfigurations { get; private set; }

        public StorageConfiguration SelectedStorageConfiguration { get; private set; }

        public DateTime? OldestRecording { get; private set; }
    }
}

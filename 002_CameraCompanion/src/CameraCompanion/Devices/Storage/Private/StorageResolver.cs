using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.Private
{
    /// <summary>
    /// Implementation of the <see cref="IStorageResolver"/>
    /// </summary>
    internal class StorageResolver : IStorageResolver
    {
        private readonly ICameraService cameraService;
        private readonly IScheduledRecordingService scheduledRecordingService;

        /// <summary>
        /// Creates a new instance of the <see cref="StorageResolver"/> class
        /// </summary>
        /// <param name="cameraService">camera service</param>
        /// <param name="scheduledRecordingService">Used to get default recording configurations for plugged in devices</param>
        public StorageResolver(ICameraService cameraService, IScheduledRecordingService scheduledRecordingService)
        {
            this.cameraService = cameraService;
            this.scheduledRecordingService = scheduledRecordingService;
        }

        /// <summary>
        /// Gets the default disk id for the specific wizard camera.
        /// Uses the running system config to parse different recording schedules for all views/channels
        /// and selects one storage id as the most likely starting point for the storage config assignment.
        /// </summary>
        /// <param name="wizardCamera">The WizardCamera to find a default SD card storage for.</param>
        /// <param name="deviceActionRules">Current ActionRules from the inspected device</param>
        /// <returns>the storage id (Aka disk id) as a string.</returns>
        public string GetDefaultDiskId(WizardCamera wizardCamera, IList<ActionRule> deviceActionRules)
        {
            // All cameras sharing the serial number are the views or channels of one device.
            // Returns null when none is known.
            var cameras = cameraService.Cameras.Where(c => c.SerialNumber == wizardCamera.SerialNumber).ToList();
            if (cameras.Any())
            {
                var recordingConfigurations = new List<ScheduledRecordConfiguration>();

                foreach (var camera in cameras)
                {
                    // Collects the configurations of every source, in the order cameraService
                    // lists the cameras.
                    IEnumerable<ScheduledRecordConfiguration> configurations = scheduledRecordingService
                        .ParseActionRulesToRecordConfigurations(deviceActionRules,
                            camera.VideoSourceIndex, wizardCamera.IsMultiplePortDevice, wizardCamera.IsMultipleViewDevice);
                    recordingConfigurations.AddRange(configurations);
                }


                var defaultDiskId = GetDefaultStorageId(recordingConfigurations);
                Log.Info("Found default diskId: {0} for {1}", defaultDiskId, wizardCamera.SerialNumber);
                return defaultDiskId;
            }
            return null;
        }

        private static string GetDefaultStorageId(IList<ScheduledRecordConfiguration> recordConfigurations)
        {
            if (!recordConfigurations.Any())
            {
                return null;
            }
            // OrderBy is stable, so the result is the first enabled configuration in collection
            // order. If none are enabled, it is the first disabled one.
            return recordConfigurations.OrderBy(EnabledBeforeDisabled).First().StorageId;
        }

        /// <summary>
        /// Sorts on false before true, so enabled entries (key false) come first.
        /// </summary>
        private static bool EnabledBeforeDisabled(ScheduledRecordConfiguration recordConfiguration)
        {
            return !recordConfiguration.IsEnabled;
        }

    }
}

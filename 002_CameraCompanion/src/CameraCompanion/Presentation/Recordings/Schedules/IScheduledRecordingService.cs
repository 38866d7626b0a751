/*
 * Converts device action rules into scheduled record configurations and writes those
 * configurations back to a camera.
 */
namespace CameraCompanion.Recordings.Schedules
{
    using Telvonex.Vapix.ActionRules;
    using CameraCompanion.Cameras;
    using Telvonex.Vapix;
    using CameraCompanion.Recordings.MotionDetection.Vmd1;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IScheduledRecordingService
    {
        IEnumerable<ScheduledRecordConfiguration> ParseActionRulesToRecordConfigurations(
            IEnumerable<ActionRule> actionRules,
            int videoSourceIndex,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice);

        /// <summary>
        /// This overload takes the camera, the configuration, a motion detection window and a
        /// storage-updated flag separately; the next one takes a single ScheduledRecordParameters.
        /// </summary>
        Task SetScheduledRecordConfigurationAsync(
            VapixCamera device,
            ScheduledRecordConfiguration scheduledRecordConfiguration,
            MotionDetectionWindow motionDetectionWindow,
            bool isStorageUpdated);

        Task SetScheduledRecordConfigurationAsync(ScheduledRecordParameters scheduleParameters);
    }
}

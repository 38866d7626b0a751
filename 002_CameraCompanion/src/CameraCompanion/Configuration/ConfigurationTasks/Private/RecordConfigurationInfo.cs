/*
 * Holds a continuous-recording and a motion-recording camera configuration together as a pair that
 * is fixed once constructed.
 */
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    class RecordConfigurationInfo
    {
        /// <summary>
        /// Both arguments are stored as given with no null check, so either property may be null.
        /// </summary>
        public RecordConfigurationInfo(CameraRecordConfiguration continuousRecordConfiguration,
            CameraRecordConfiguration motionRecordConfiguration)
        {
            this.ContinuousRecordConfiguration = continuousRecordConfiguration;
            this.MotionRecordConfiguration = motionRecordConfiguration;
        }

        public CameraRecordConfiguration ContinuousRecordConfiguration { get; private set; }

        public CameraRecordConfiguration MotionRecordConfiguration { get; private set; }
    }

}

/*
 * Holds the settings for one scheduled recording: its configuration, device and motion detection
 * window, plus flags for multistreaming and for changes to the low switch and storage.
 */
using CameraCompanion.Cameras;
using Telvonex.Vapix;
using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Recordings.Schedules {
    public class ScheduledRecordParameters {
        public bool IsMultistreamingEnabled { get; set; }
        public bool HasLowSwitchChanged { get; set; }
        public VapixCamera VapixDevice { get; set; }
        public ScheduledRecordConfiguration ScheduledRecordConfiguration { get; set; }
        public MotionDetectionWindow MotionDetectionWindow { get; set; }
        public bool IsStorageUpdated { get; set; }
    }
}

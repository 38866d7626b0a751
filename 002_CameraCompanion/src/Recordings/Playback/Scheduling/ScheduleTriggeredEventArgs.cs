using System;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// Tells that a recording schedule of the playback was triggered. The playback service's event declares it; its members
    /// (camera, clip, trigger) come with the recordings' playback scheduling, which raises it.
    /// </summary>
    public class ScheduleTriggeredEventArgs : EventArgs
    {
        /// <summary>
        /// A recording was found at <paramref name="playbackStart"/>: play <paramref name="recordingClip"/> (main video) or
        /// <paramref name="lowQualityClip"/> (thumbnails) from there.
        /// </summary>
        public ScheduleTriggeredEventArgs(CameraId cameraId, bool isContinuation, RecordingClip recordingClip, RecordingClip lowQualityClip, DateTime playbackStart)
        {
            CameraId = cameraId;
            IsContinuation = isContinuation;
            Trigger = ScheduleTrigger.StartPlayback;
            RecordingClip = recordingClip;
            LowQualityClip = lowQualityClip;
            PlaybackStart = playbackStart;
        }

        /// <summary>
        /// No recording is to be played for the camera now, for the reason <paramref name="trigger"/> tells.
        /// </summary>
        public ScheduleTriggeredEventArgs(CameraId cameraId, bool isContinuation, ScheduleTrigger trigger)
        {
            CameraId = cameraId;
            IsContinuation = isContinuation;
            Trigger = trigger;
        }

        /// <summary>
        /// Gets the ID of the camera whose schedule was triggered.
        /// </summary>
        public CameraId CameraId { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the playback went on into the clip by itself (the clock ran into it) rather than
        /// being moved there.
        /// </summary>
        public bool IsContinuation { get; private set; }

        public ScheduleTrigger Trigger { get; private set; }

        /// <summary>
        /// Gets the clip to play in the main video: the highest quality one.
        /// </summary>
        public RecordingClip RecordingClip { get; private set; }

        /// <summary>
        /// Gets the clip to play in the thumbnails: the lowest quality one.
        /// </summary>
        public RecordingClip LowQualityClip { get; private set; }

        /// <summary>
        /// Gets the timeline position to start playing from.
        /// </summary>
        public DateTime PlaybackStart { get; private set; }
    }
}

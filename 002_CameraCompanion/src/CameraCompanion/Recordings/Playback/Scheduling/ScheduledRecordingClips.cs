/*
 * Holds one camera's scheduled clips for a search interval as three lists: the main recording
 * clips, the low-quality clips and the timeline clips. It is passed to the schedule factory after
 * trimming.
 */
using System.Collections.Generic;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    public class ScheduledRecordingClips
    {
        public ScheduledRecordingClips(CameraId cameraId, DateTimeInterval searchInterval,
            IList<RecordingClip> recordingClips, IList<RecordingClip> lowQualityClips, IList<RecordingClip> timelineClips)
        {
            // Null arguments are rejected except cameraId, which is not checked.
            Parameter.RequiresNotNull(searchInterval, "searchInterval");
            Parameter.RequiresNotNull(recordingClips, "recordingClips");
            Parameter.RequiresNotNull(lowQualityClips, "lowQualityClips");
            Parameter.RequiresNotNull(timelineClips, "timelineClips");

            CameraId = cameraId;
            SearchInterval = searchInterval;
            // The lists are stored as passed, not copied, so later changes by the caller remain
            // visible.
            RecordingClips = recordingClips;
            LowQualityClips = lowQualityClips;
            TimelineClips = timelineClips;
        }

        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        public CameraId CameraId { get; private set; }

        public DateTimeInterval SearchInterval { get; private set; }

        public IList<RecordingClip> RecordingClips { get; private set; }

        public IList<RecordingClip> LowQualityClips { get; private set; }

        public IList<RecordingClip> TimelineClips { get; private set; }
    }
}

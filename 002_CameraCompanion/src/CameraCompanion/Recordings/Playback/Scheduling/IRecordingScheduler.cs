/*
 * Turns the recordings a camera has within a search interval into ScheduledRecordingClips, in one
 * synchronous call.
 */
using System.Collections.Generic;

using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback.Scheduling;

public interface IRecordingScheduler
{
    ScheduledRecordingClips ScheduleRecordings(
        CameraId cameraId, 
        IEnumerable<Recording> recordings,
        DateTimeInterval searchInterval);
}

/*
 * A per-camera cursor over the clips found in a search interval. It exposes the current clip, a
 * current low-quality clip, and scheduled start and stop times. It moves by position, next,
 * previous or reset, reports whether it is at either end, and can test whether a time falls in the
 * current recording or in any recording.
 */
using System;
using System.Collections.Generic;

using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Playback.Scheduling;

public interface ISchedule
{
    CameraId CameraId { get; }
    DateTimeInterval SearchInterval { get; }
    IList<RecordingClip> TimelineClips { get; }
    bool IsAtBeginning { get; }
    bool IsAtEnd { get; }

    RecordingClip CurrentRecordingClip { get; }
    RecordingClip CurrentLowQualityClip { get; }

    DateTime CurrentScheduledStartTime { get; }
    DateTime CurrentScheduledStopTime { get; }
    bool IsPlayingCurrentRecording { get; set; }

    void MoveToPosition(DateTime position);
    void MoveNext();
    void MovePrevious();
    void Reset();
    bool IsPositionWithinCurrentRecording(DateTime position);

    bool IsPositionWithinAnyRecording(DateTime position);

    IEnumerable<RecordingClip> GetHighRecordingsWithinInterval(
        DateTimeInterval interval
    );
}

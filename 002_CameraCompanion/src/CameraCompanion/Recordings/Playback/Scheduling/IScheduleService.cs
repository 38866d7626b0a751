/*
 * Starts playback at an optional position and reports success as a bool. It also steps to the next
 * or previous recording, moves to the end of the previous recording with an offset, and answers
 * whether a time has a recording.
 */
using System;

namespace CameraCompanion.Recordings.Playback.Scheduling;

public interface IScheduleService
{
    event EventHandler<ScheduleTriggeredEventArgs> ScheduleTriggered;
    event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

    bool PlayRecording(DateTime? position = null);

    void PlayNextRecording();
    void PlayPreviousRecording();
    void MoveToPreviousRecordingEnd(TimeSpan endOffset);

    bool HasRecording(DateTime position);
}

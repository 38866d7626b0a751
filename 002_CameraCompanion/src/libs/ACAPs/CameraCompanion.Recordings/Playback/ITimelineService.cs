/*
 * Timeline state with a settable position, a previewing flag, the current RecordingClip, and a
 * Tick event.
 */
using System;

using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Playback;

public interface ITimelineService
{
    event EventHandler<TickEventArgs> Tick;

    DateTime Position { get; set; }
    bool IsPreviewing { get; set; }
    RecordingClip RecordingClip { get; }
}

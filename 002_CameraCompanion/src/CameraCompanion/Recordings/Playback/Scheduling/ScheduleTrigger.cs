/*
 * Reasons a schedule is triggered, including the case where no recording is available.
 */
namespace CameraCompanion.Recordings.Playback.Scheduling;

public enum ScheduleTrigger
{
    StartPlayback,
    BeforePlayback,
    NoRecordingAvailable
}

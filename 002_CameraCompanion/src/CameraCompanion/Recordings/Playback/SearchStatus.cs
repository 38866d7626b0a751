/*
 * Three stages a recording search can report.
 */
namespace CameraCompanion.Recordings.Playback;

public enum SearchStatus
{
    Searching,
    Scheduling,
    Completed
}

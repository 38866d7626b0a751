/*
 * The three states playback can be in, as reported by IPlaybackService.CurrentState.
 */
namespace CameraCompanion.Recordings.Playback;

public enum PlaybackState
{
    Stopped,
    Playing,
    Paused
}

/*
 * Playback states a caller can request of a video control, plus NoChange.
 */
namespace CameraCompanion.Media.Video
{
    public enum RequestedState
    {
        NoChange,
        Stop,
        Pause,
        Play
    }
}

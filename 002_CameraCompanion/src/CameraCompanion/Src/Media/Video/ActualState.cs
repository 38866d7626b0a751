/*
 * Lists the states a video control can actually be in, from None and Connecting through playback
 * to the error and end states.
 */
namespace CameraCompanion.Media.Video
{
    public enum ActualState
    {
        None,
        Connecting,
        NotReady,
        Stopped,
        Paused,
        Playing,
        DecoderError,
        RenderingError,
        MediaComponentError,
        NoAudioHardware,
        ConnectionError,
        MediaEnded
    }
}

/*
 * Maps the video player's Stopped, Paused and Playing states to the matching ActualState; any
 * other player state becomes ActualState.None.
 */
using LantaRia;

namespace CameraCompanion.Media.Video.Private
{
    internal static class StateConverter
    {
        public static ActualState ToActualState(this VideoPlayerState state)
        {
            switch (state)
            {
                case VideoPlayerState.Stopped:
                    return ActualState.Stopped;

                case VideoPlayerState.Paused:
                    return ActualState.Paused;

                case VideoPlayerState.Playing:
                    return ActualState.Playing;

                default:
                    return ActualState.None;
            }
        }
    }
}

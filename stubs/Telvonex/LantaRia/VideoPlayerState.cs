// Stand-in for the maker's library LantaRia (DirectShow video element): state of the video graph.
namespace LantaRia
{
    // The first three follow DirectShow's FILTER_STATE, which the native renderer reports.
    public enum VideoPlayerState
    {
        Stopped = 0,
        Paused = 1,
        Playing = 2,
        Closed = 3,
    }
}

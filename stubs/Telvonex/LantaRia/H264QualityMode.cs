// Stand-in for the maker's library LantaRia (DirectShow video element): how the H.264 decoder trades quality for speed.
namespace LantaRia
{
    public enum H264QualityMode
    {
        Smooth,
        ThumbnailView,
        Adaptive,
        IFramesOnly,
        LiveStreaming,
        OptimalQuality,
        QualityDependent,
        QualityOverBalancedLowLatency,
    }
}

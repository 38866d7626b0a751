/*
 * A frame write filter for frame-rate limiting, chained to the next filter through Output.
 */
using Telvonex.MediaStreaming;

namespace CameraCompanion.Media.Streaming.Private
{
    internal interface ILimitFrameRateFilter : IMediaFrameWriteFilter
    {
        IMediaFrameWriteFilter Output { get; set; }
    }

}

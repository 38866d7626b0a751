/*
 * A frame write filter for transcoding, chained to the next filter set through Output.
 */
using Telvonex.MediaStreaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    internal interface IMediaFrameTranscodeFilter : IMediaFrameWriteFilter
    {
        IMediaFrameWriteFilter Output { get; set; }
    }
}

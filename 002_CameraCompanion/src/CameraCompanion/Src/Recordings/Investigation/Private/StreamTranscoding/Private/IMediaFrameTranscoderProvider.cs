/*
 * Creates a transcoder for a given video media type that writes its output to the given filter.
 */
using Telvonex.MediaStreaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    internal interface IMediaFrameTranscoderProvider
    {
        IMediaFrameTranscoder CreateTranscoder(TelvonexMediaType videoMediaType, IMediaFrameWriteFilter outputFilter);
    }
}

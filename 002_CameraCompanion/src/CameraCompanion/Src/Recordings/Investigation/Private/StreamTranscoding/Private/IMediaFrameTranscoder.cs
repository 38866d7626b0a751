/*
 * Transcodes one media frame per call; FlushDecoder is a separate call for the decoder.
 */
using Telvonex.MediaStreaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    internal interface IMediaFrameTranscoder
    {
        void Transcode(MediaFrame mediaFrame);

        void FlushDecoder();
    }
}

/*
 * A frame write filter that exposes the JPEG frames it holds as a list.
 */
using System.Collections.Generic;
using Telvonex.MediaStreaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    internal interface IMediaFrameReceiver : IMediaFrameWriteFilter
    {
        IList<JpegFrame> Frames { get; }
    }

}

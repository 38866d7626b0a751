/*
 * A frame write filter whose next filter in the chain is set through Output.
 */
using Telvonex.MediaStreaming;

namespace CameraCompanion.Media.Streaming.Private
{
    internal interface IDataRateFilter: IMediaFrameWriteFilter
    {
        IMediaFrameWriteFilter Output { get; set; }
    }

}

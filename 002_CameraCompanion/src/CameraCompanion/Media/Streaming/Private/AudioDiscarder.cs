/*
 * A pass-through write filter that drops audio frames and forwards everything else to one
 * downstream filter, rewriting media type frames so they carry only the video media type. Start,
 * Stop and Write call the output without a null check, so Output must be set before any of them.
 */
using System;

using Telvonex.Core.Logging;
using Telvonex.MediaStreaming;

namespace CameraCompanion.Media.Streaming.Private
{
    internal class AudioDiscarder : IMediaFrameWriteFilter
    {
        public IMediaFrameWriteFilter Output
        {
            get
            {
                return output;
            }
            set
            {
                // Output can be assigned once only, and a second assignment throws even if it
                // passes the same filter again.
                if (output != null)
                    throw new InvalidOperationException("Output filter already set.");
                output = value;
            }
        }

        public void Start()
        {
            log.Debug("Start");
            output.Start();
        }

        public void Stop()
        {
            log.Debug("Stop");
            output.Stop();
        }

        public void Write(MediaFrame mediaFrame)
        {
            log.Trace(mediaFrame);
            switch (mediaFrame.MajorFormat)
            {
                case MajorFormat.Audio:
                    return;
                case MajorFormat.MediaType:
                    // The new frame is built from the parsed VideoMediaType alone, and it replaces
                    // the incoming frame rather than altering it.
                    var mediaTypeFrame = new MediaTypeFrame(new TelvonexMediaTypeArray(TelvonexMediaTypeArray.Parse(mediaFrame.GetData()).VideoMediaType));
                    output.Write(mediaTypeFrame);
                    break;
                default:
                    output.Write(mediaFrame);
                    break;
            }
        }

        private IMediaFrameWriteFilter output;

        private readonly Telvonex.Core.Logging.ILog log = Telvonex.Core.Logging.Log.Create();
    }
}

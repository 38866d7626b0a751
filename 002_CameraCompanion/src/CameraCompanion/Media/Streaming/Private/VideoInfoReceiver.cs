/*
 * Watches the frame stream for video info frames, raising VideoInfoReceived with the decoded info,
 * then forwards every frame unchanged to one downstream filter. Start, Stop and Write call the
 * output without a null check, so Output must be set first.
 */
using System;

using Telvonex.Core.Logging;
using Telvonex.Core;
using Telvonex.Core.Contracts;
using Telvonex.MediaStreaming;
using Telvonex.MediaStreaming.ServerClientConnection;

namespace CameraCompanion.Media.Streaming.Private
{
    internal class VideoInfoReceiver : IMediaFrameWriteFilter
    {
        public event EventHandler<VideoInfoEventArgs> VideoInfoReceived;

        public IMediaFrameWriteFilter Output
        {
            get
            {
                return output;
            }
            set
            {
                // Output can be set once only, and reassigning it throws
                // InvalidOperationException.
                if (output != null)
                    throw new InvalidOperationException("Output filter already set.");
                output = value;
            }
        }

        public void Start()
        {
            Log.Debug("Start");
            output.Start();
        }

        public void Stop()
        {
            Log.Debug("Stop");
            output.Stop();
        }

        public void Write(MediaFrame mediaFrame)
        {
            if (mediaFrame.MajorFormat == MajorFormat.VideoInfo)
            {
                Log.Debug("Video info frame received.");
                // The event is raised synchronously before the frame is forwarded, so handlers run
                // on the caller's thread and an exception in one stops the frame from reaching the
                // output.
                OnVideoInfoReceivedEvent(new VideoInfoEventArgs(VideoInfo.FromMediaFrame(mediaFrame)));
            }
            output.Write(mediaFrame);
        }

        protected virtual void OnVideoInfoReceivedEvent(VideoInfoEventArgs e)
        {
            RaiseEvent(VideoInfoReceived, e);
        }

        private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
                handler(this, e);
        }

        private IMediaFrameWriteFilter output;
    }
}

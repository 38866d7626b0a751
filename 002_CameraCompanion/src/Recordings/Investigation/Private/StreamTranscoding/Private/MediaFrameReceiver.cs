using System;
using System.Collections.Generic;
using System.Globalization;
using Telvonex.MediaStreaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    /// <summary>
    /// The end of the frame-by-frame filter chain: keeps the images of the video frames from the start time to the stop
    /// time and reports how far it has come. The images are the JPEG frames of the recording; a recording in another
    /// video encoding has no decoder in the chain and ends the transcoding with a <see cref="TranscodeStreamException"/>.
    /// </summary>
    internal class MediaFrameReceiver : IMediaFrameReceiver
    {
        private readonly DateTime startTime;
        private readonly DateTime stopTime;
        private readonly Action<double> reportProgress;
        private readonly List<JpegFrame> frames = new List<JpegFrame>();

        public MediaFrameReceiver(DateTime startTime, DateTime stopTime, Action<double> reportProgress)
        {
            this.startTime = startTime;
            this.stopTime = stopTime;
            this.reportProgress = reportProgress;
        }

        public IList<JpegFrame> Frames => frames;

        public void Start()
        {
            frames.Clear();
        }

        public void Stop()
        {
        }

        public void Write(MediaFrame mediaFrame)
        {
            var mediaTypeFrame = mediaFrame as MediaTypeFrame;
            if (mediaTypeFrame != null)
            {
                var videoType = mediaTypeFrame.MediaTypes.VideoMediaType;
                if (videoType != null && !string.Equals(videoType.Subtype, "jpeg", StringComparison.OrdinalIgnoreCase))
                {
                    throw new TranscodeStreamException(string.Format(CultureInfo.InvariantCulture, "No decoder for {0} video.", videoType.Subtype));
                }

                return;
            }

            if (mediaFrame.MajorFormat != MajorFormat.Video || mediaFrame.StartTime < startTime || mediaFrame.StartTime > stopTime)
            {
                return;
            }

            var jpegFrame = mediaFrame as JpegFrame;
            if (jpegFrame == null)
            {
                throw new TranscodeStreamException("A video frame at " + mediaFrame.StartTime.ToString("o", CultureInfo.InvariantCulture) + " holds no image.");
            }

            frames.Add(jpegFrame);
            if (stopTime > startTime)
            {
                reportProgress?.Invoke(Math.Min(1d, (mediaFrame.StartTime - startTime).Ticks / (double)(stopTime - startTime).Ticks));
            }
        }
    }
}

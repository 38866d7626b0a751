using System;
using System.Globalization;

using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.MediaStreaming;


namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// A filter for displaying progress during media streaming. This filter must always be the first in the output filter chain. A call to <see cref="Start"/> will discard any
    /// previous state held by the filter, reset, and get ready for transferring media frames. It will pass all media frames downstream if successful.
    /// <para/>
    /// A call to <see cref="Write"/> will request progress to be reported if the distance in time from the previous checkpoint has reached the set <see cref="progressInterval"/>.
    /// Note that it is not ensured that a progress report is immediately activated by the call to <see cref="Write"/>; the <see cref="IProgressProducer{T}"/> might choose to "skip"
    /// a subsequent progress report if it is considered close (in time) to the previous one.
    /// <para/>
    /// A call to <see cref="Stop"/> will always result in a progress report of the progress elapsed since the previous report.
    /// <para/>
    /// A write function call dispatch thread safety issue can be handled by using a <see cref="LockingMediaFrameWriteFilterProxy"/> that ensures synchronization
    /// of write function calls dispatched across multiple threads.
    /// </summary>
    public class ProgressReportFilter : IMediaFrameWriteFilter
    {
        readonly TimeSpan progressInterval;
        readonly IProgressProducer<TimeSpan> progress;
        IMediaFrameWriteFilter output;

        /// <summary>
        /// Both stay null until the first content frame after Start.
        /// </summary>
        DateTime? firstTimestamp;
        DateTime? latestTimestamp;
        /// <summary>
        /// Offset from the first timestamp at which the last report was made. Reports carry the
        /// delta since this point, not the absolute position.
        /// </summary>
        TimeSpan latestProgressPosition;

        public ProgressReportFilter(TimeSpan progressInterval, IProgressProducer<TimeSpan> progress)
        {
            Parameter.RequiresNotNull(progress, "progress");

            this.progressInterval = progressInterval;
            this.progress = progress;
        }

        #region IMediaFrameWriteFilter interface impl.

        /// <summary>
        /// The downstream filter which the writing should be ended on. This filter could be another filter, or most likely a <see cref="MediaFileWriteFilter"/>
        /// which saves the incoming media frames to a file. This filter will receive notification of Start and Stop events (that are needed) from this
        /// filter.
        /// </summary>
        public IMediaFrameWriteFilter Output
        {
            get { return output; }
            set
            {
                // Output can be set only once. Any assignment after a non-null value throws, even
                // the same filter.
                if (output != null)
                {
                    throw new InvalidOperationException("Output filter already set.");
                }
                output = value;
            }
        }

        /// <summary>
        /// Starts the writing.
        /// </summary>
        public void Start()
        {
            if (output == null)
            {
                throw new InvalidOperationException("Missing output filter.");
            }

            Log.Debug("Start");
            // Reset so a restarted filter measures from its next first content frame.
            firstTimestamp = null;
            latestTimestamp = null;
            latestProgressPosition = TimeSpan.Zero;

            output.Start();
        }

        /// <summary>
        /// Stops the writing.
        /// </summary>
        public void Stop()
        {
            // Reports whatever elapsed since the last report, even if shorter than the interval.
            // Nothing is reported when no content frame arrived after Start.
            if (latestTimestamp.HasValue && firstTimestamp.HasValue)
            {
                // Example: first 10:00:00, latest 10:00:03.5, last report at 3 s gives a final
                // report of 0.5 s.
                var progressInfo = latestTimestamp.Value - firstTimestamp.Value - latestProgressPosition;
                progress.Report(progressInfo);
            }

            Log.Debug("Stop");
            // Stop output sink.
            output.Stop();
        }

        /// <summary>
        /// The implementation is used for transferring all <see cref="MediaFrame"/> types.
        /// </summary>
        /// <param name="mediaFrame">The media frame.</param>
        /// <exception cref="MediaException">Thrown if the frame timestamp is earlier than the previous frame timestamp.</exception>
        public void Write(MediaFrame mediaFrame)
        {
            Parameter.RequiresNotNull(mediaFrame, "mediaFrame");

            // Focus only on content frames.
            if (IsContentFrame(mediaFrame))
            {
                // Checked before latestTimestamp is updated. Only a strictly earlier timestamp
                // throws; an equal one passes.
                ThrowIfDecreasingTimestamp(mediaFrame);

                latestTimestamp = mediaFrame.StartTime;
                if (firstTimestamp == null)
                {
                    firstTimestamp = mediaFrame.StartTime;
                }

                CheckProgress();
            }

            // Every frame is forwarded, but only content frames move the timestamps.
            output.Write(mediaFrame);
        }

        #endregion

        static bool IsContentFrame(MediaFrame mediaFrame)
        {
            // Video, H264 and Audio frames count as content. Everything else is ignored for
            // progress.
            return mediaFrame.MajorFormat == MajorFormat.Video || mediaFrame.MajorFormat == MajorFormat.H264 || mediaFrame.MajorFormat == MajorFormat.Audio;
        }

        void ThrowIfDecreasingTimestamp(MediaFrame mediaFrame)
        {
            if (latestTimestamp.HasValue && mediaFrame.StartTime < latestTimestamp.Value)
            {
                throw new MediaException(
                    string.Format(CultureInfo.InvariantCulture, "Frame timestamp ({0:HH:mm:ss.fffffff}) is less than or equal to previous frame timestamp: ({1:HH:mm:ss.fffffff})", mediaFrame.StartTime, latestTimestamp));
            }
        }

        void CheckProgress()
        {
            var progressPosition = latestTimestamp.Value - firstTimestamp.Value;
            // Example: interval 1 s, last report at 1.2 s. Position 2.1 s does not report; 2.4 s
            // reports a 1.2 s delta. After gaps, a delta can exceed the interval.
            if (progressPosition >= latestProgressPosition + progressInterval)
            {
                var progressInfo = progressPosition - latestProgressPosition;

                // Save state.
                latestProgressPosition = progressPosition;

                progress.Report(progressInfo);
            }
        }
    }
}

/*
 * Drops video frames to keep their rate near a target and passes every other frame unchanged to
 * its Output filter. Output must be set once before Start or Stop; Start resets the limiter and
 * then starts the downstream filter. Each video frame asks the limiter whether to keep it, then
 * reports the decision back through Include or Exclude so the limiter's state covers both kept and
 * dropped frames.
 */
namespace CameraCompanion.Media.Streaming.Private
{
    using System;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.MediaStreaming;

    internal class LimitFrameRateFilter : ILimitFrameRateFilter
    {
        private readonly IMediaFrameRateLimiter mediaFrameRateLimiter;

        private IMediaFrameWriteFilter output;

        public LimitFrameRateFilter(IMediaFrameRateLimiter mediaFrameRateLimiter, double desiredFrameRate)
        {
            Parameter.RequiresNotNull(mediaFrameRateLimiter, nameof(mediaFrameRateLimiter));
            Parameter.Requires(desiredFrameRate > 0, "Desired frame rate must be greater than 0");

            this.mediaFrameRateLimiter = mediaFrameRateLimiter;
            // The desired rate is stored on the limiter itself, so the limiter owns the target
            // rate.
            this.mediaFrameRateLimiter.Limit = desiredFrameRate;
        }

        public IMediaFrameWriteFilter Output
        {
            get { return this.output; }

            set
            {
                // Output can be assigned only once; a second assignment throws.
                if (this.output != null)
                {
                    throw new InvalidOperationException("Output filter already set");
                }

                this.output = value;
            }
        }
        public void Start()
        {
            if (this.output == null)
            {
                throw new InvalidOperationException("Missing output filter.");
            }

            Log.Debug("Start");

            // Reset runs before the downstream start, so each start begins with fresh limiter
            // state.
            this.mediaFrameRateLimiter.Reset();

            this.output.Start();
        }

        public void Stop()
        {
            if (this.output == null)
            {
                throw new InvalidOperationException("Output not set");
            }

            Log.Debug("Stop");

            this.output.Stop();
        }

        public void Write(MediaFrame mediaFrame)
        {
            Parameter.RequiresNotNull(mediaFrame, nameof(mediaFrame));

            // Only video frames are rate limited; audio and other formats always go through.
            if (mediaFrame.MajorFormat == MajorFormat.Video)
            {
                bool shouldInclude = this.mediaFrameRateLimiter.ShouldInclude(mediaFrame.StartTime, mediaFrame.IsSyncPoint);
                if (!shouldInclude)
                {
                    // Discard the media frame in order to limit the frame rate
                    this.mediaFrameRateLimiter.Exclude(mediaFrame.StartTime, mediaFrame.IsSyncPoint);
                    // The dropped frame is not forwarded to the output.
                    return;
                }

                this.mediaFrameRateLimiter.Include(mediaFrame.StartTime, mediaFrame.IsSyncPoint);
            }

            this.output.Write(mediaFrame);
        }
    }
}

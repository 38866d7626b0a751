namespace CameraCompanion.Media.Streaming.Private
{
    using System;
    using System.Globalization;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.MediaStreaming;

    /// <summary>
    /// The media frame rate limiter.
    /// </summary>
    /// <seealso cref="CameraCompanion.Media.Streaming.Private.IMediaFrameRateLimiter" />
    internal class MediaFrameRateLimiter : IMediaFrameRateLimiter
    {
        #region Fields

        /// <summary>
        /// The effective frame rate calculator.
        /// </summary>
        private readonly FrameRateCalculator effectiveFrameRateCalculator;
        
        private readonly ILog log = Log.Create();

        /// <summary>
        /// The sync point frame rate calculator.
        /// </summary>
        private readonly FrameRateCalculator syncPointFrameRateCalculator;

        /// <summary>
        /// The frame rate limit.
        /// </summary>
        private double limit;

        /// <summary>
        /// True if waiting for an sync point, false otherwise.
        /// </summary>
        private bool isWaitingForSyncPoint;
        
        /// <summary>
        /// The latest timestamp.
        /// </summary>
        private DateTime latestTimestamp;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFrameRateLimiter"/> class.
        /// </summary>
        /// <param name="effectiveSmoothingFactor">
        /// The effective frame rate smoothing factor.
        /// </param>
        /// <param name="syncPointSmoothingFactor">
        /// The sync point frame rate smoothing factor.
        /// </param>
        public MediaFrameRateLimiter(double effectiveSmoothingFactor = 0.03, double syncPointSmoothingFactor = 0.3)
        {
            // Both smoothing factors must lie in the closed range 0.0 to 1.0. Both ends are
            // allowed.
            Parameter.Requires(0.0 <= effectiveSmoothingFactor);
            Parameter.Requires(effectiveSmoothingFactor <= 1.0);
            Parameter.Requires(0.0 <= syncPointSmoothingFactor);
            Parameter.Requires(syncPointSmoothingFactor <= 1.0);

            this.effectiveFrameRateCalculator = new FrameRateCalculator(effectiveSmoothingFactor);
            this.syncPointFrameRateCalculator = new FrameRateCalculator(syncPointSmoothingFactor);
            // Reset leaves the limiter waiting for a sync point with latestTimestamp at MinValue.
            // The first included frame must therefore be a sync point later than MinValue.
            this.Reset();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the frame rate limit.
        /// </summary>
        /// <value>
        /// The frame rate limit.
        /// </value>
        public double Limit
        {
            get
            {
                return this.limit;
            }

            set
            {
                // Zero and negative limits are rejected. Until this is set the limit is 0.0, so
                // any positive evaluated rate exceeds it.
                Parameter.Requires(value > 0);
                this.log.Debug("Set video frame rate limit: {0:F1} fps", value);
                this.limit = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is frame rate limited.
        /// </summary>
        /// <value>
        /// True if this instance is frame rate limited, false otherwise.
        /// </value>
        public bool IsFrameRateLimited { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Include a media frame with the specified timestamp in the effective frame rate.
        /// </summary>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        /// <param name="isSyncPoint">
        /// A value indicating whether the frame is a sync point.
        /// </param>
        public void Include(DateTime timestamp, bool isSyncPoint)
        {
            // Timestamps must rise strictly across Include and Exclude calls. An equal timestamp
            // also throws.
            ThrowIfDecreasingTimestamp(timestamp);

            // After Exclude or Reset, only a sync point may be included.
            if (this.isWaitingForSyncPoint && isSyncPoint == false)
            {
                throw new MediaException("Received non sync point when waiting for sync point.");
            }

            this.isWaitingForSyncPoint = false;
            this.LogIncludingFrame(timestamp, isSyncPoint);

            // Every included frame feeds the effective rate, but only sync points feed the sync
            // point rate.
            this.effectiveFrameRateCalculator.Append(timestamp);
            if (isSyncPoint)
            {
                this.syncPointFrameRateCalculator.Append(timestamp);
            }

            this.latestTimestamp = timestamp;
        }
        
        /// <summary>
        /// Exclude a media frame with the specified timestamp from effective frame rate.
        /// </summary>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        /// <param name="isSyncPoint">
        /// A value indicating whether the frame is a sync point.
        /// </param>
        public void Exclude(DateTime timestamp, bool isSyncPoint)
        {
            ThrowIfDecreasingTimestamp(timestamp);

            // An excluded sync point still feeds the sync point rate. The effective rate is only
            // evaluated here, without Append, and the result is used for logging.
            if (isSyncPoint)
            {
                this.syncPointFrameRateCalculator.Append(timestamp);
            }

            double evaluatedFrameRate = this.effectiveFrameRateCalculator.EvaluateAppend(timestamp);
            this.LogExcludingFrame(timestamp, isSyncPoint, evaluatedFrameRate);
            // ShouldInclude returns false for non sync points until a sync point arrives. Nothing
            // here or in Reset clears IsFrameRateLimited.
            this.isWaitingForSyncPoint = true;
            this.IsFrameRateLimited = true;
            this.latestTimestamp = timestamp;
        }

        /// <summary>
        /// Evaluate if frame should be included based on timestamp.
        /// </summary>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        /// <param name="isSyncPoint">
        /// A value indicating whether the frame is a sync point.
        /// </param>
        /// <returns>
        /// True if the frame should be included, false otherwise.
        /// </returns>
        public bool ShouldInclude(DateTime timestamp, bool isSyncPoint)
        {
            // A sync point ends the wait before the check, so it is tested against the limit. Even
            // if it is then refused, the wait stays cleared until Exclude sets it again.
            if (isSyncPoint)
            {
                this.isWaitingForSyncPoint = false;
            }

            if (this.isWaitingForSyncPoint)
            {
                return false;
            }

            // Frames refused while waiting skip the timestamp check.
            ThrowIfDecreasingTimestamp(timestamp);

            double evaluatedFrameRate = this.effectiveFrameRateCalculator.EvaluateAppend(timestamp);
            // With a limit of 10, a sync point rate of 12 and an effective rate of 8, a sync point
            // is kept while a non sync point is dropped.
            bool excludeSyncPoint = isSyncPoint
                && this.ShouldExcludeSyncPoint(this.syncPointFrameRateCalculator.EvaluateAppend(timestamp), evaluatedFrameRate);
            bool excludeNonSyncPoint = isSyncPoint == false && this.ShouldExcludeNonSyncPoint(evaluatedFrameRate);
            return !excludeSyncPoint && !excludeNonSyncPoint;
        }

        /// <summary>
        /// Clears the limiter and expects next frame to be a sync point.
        /// </summary>
        public void Reset()
        {
            this.effectiveFrameRateCalculator.Reset();
            this.syncPointFrameRateCalculator.Reset();
            this.isWaitingForSyncPoint = true;
            this.latestTimestamp = DateTime.MinValue;
        }

        /// <summary>
        /// Logs the including frame.
        /// </summary>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        /// <param name="isSyncPoint">
        /// True if sync point, false otherwise.
        /// </param>
        private void LogIncludingFrame(DateTime timestamp, bool isSyncPoint)
        {
            this.log.Trace(
                () =>
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Including {0:HH:mm:ss.fffffff}, sync point {1}, effective rate {2:F2}, sync rate: {3:F2}",
                    timestamp,
                    isSyncPoint,
                    this.effectiveFrameRateCalculator.CurrentFrameRate,
                    this.syncPointFrameRateCalculator.CurrentFrameRate));
        }

        /// <summary>
        /// Logs the excluding frame.
        /// </summary>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        /// <param name="isSyncPoint">
        /// True if sync point, false otherwise.
        /// </param>
        /// <param name="evaluatedFrameRate">
        /// The evaluated frame rate.
        /// </param>
        private void LogExcludingFrame(DateTime timestamp, bool isSyncPoint, double evaluatedFrameRate)
        {
            this.log.Trace(
                () =>
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Excluding {0:HH:mm:ss.fffffff}, sync point {1}, effective rate {2:F2}, sync rate: {3:F2}",
                    timestamp,
                    isSyncPoint,
                    evaluatedFrameRate,
                    this.syncPointFrameRateCalculator.CurrentFrameRate));
        }

        /// <summary>
        /// Determines whether to exclude sync point.
        /// </summary>
        /// <param name="evaluatedSyncPointFrameRate">
        /// The evaluated sync point frame rate.
        /// </param>
        /// <param name="evaluatedFrameRate">
        /// The evaluated frame rate.
        /// </param>
        /// <returns>
        /// True if exclude.
        /// </returns>
        private bool ShouldExcludeSyncPoint(double evaluatedSyncPointFrameRate, double evaluatedFrameRate)
        {
            // A sync point is dropped only when both rates exceed the limit.
            return evaluatedSyncPointFrameRate > this.Limit && evaluatedFrameRate > this.Limit;
        }

        /// <summary>
        /// Determines whether to exclude non sync point.
        /// </summary>
        /// <param name="evaluatedFrameRate">
        /// The evaluated effective frame rate.
        /// </param>
        /// <returns>
        /// True if exclude.
        /// </returns>
        private bool ShouldExcludeNonSyncPoint(double evaluatedFrameRate)
        {
            // This compares the current sync point rate, without evaluating the new frame against
            // it. Either rate over the limit drops the frame.
            return this.syncPointFrameRateCalculator.CurrentFrameRate > this.Limit || evaluatedFrameRate > this.Limit;
        }

        /// <summary>
        /// Throws if decreasing timestamp was provided.
        /// </summary>
        /// <param name="timestamp">
        /// The timestamp.
        /// </param>
        /// <exception cref="MediaException">
        /// New timestamp is less than or equal to latest provided timestamp.
        /// </exception>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Naming", 
            "CA2204:Literals should be spelled correctly", 
            MessageId = "ss", 
            Justification = "Used as a format for the date time.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Naming",
            "CA2204:Literals should be spelled correctly",
            MessageId = "fffffff",
            Justification = "Used as a format for the date time.")]
        private void ThrowIfDecreasingTimestamp(DateTime timestamp)
        {
            // The comparison is <= so that a duplicate timestamp is rejected as well as an earlier
            // one.
            if (timestamp <= this.latestTimestamp)
            {
                throw new MediaException(
                    "Timestamp {0:HH:mm:ss.fffffff} should be higher than latest timestamp {1:HH:mm:ss.fffffff}.",
                    timestamp,
                    this.latestTimestamp);
            }
        }
        #endregion
    }
}

namespace CameraCompanion.Media.Streaming.Private
{
    using System;
    using Telvonex.Core.Contracts;

    /// <summary>
    /// This class uses the sample starting time to calculate frame rates,
    /// because in media streaming we only want to measure the time until 
    /// our server has received a new sample (this class can be used to
    /// measure on either the client or server side).
    ///
    /// Method:
    /// The scope is to calculate a framerate from the mean of the last n
    /// samples - in stream starting time, but as the individual sample duration
    /// values may differ over time from sample to sample depending on the
    /// underlaying media, the value of n can depend on the current frame rate
    /// and be varying size. For lower frame rates (higher sample time values)
    /// n must be higher to create a stable framerate. For higher frame rates
    /// (lower sample time values) n must be smaller to react to changes quick enough.
    ///
    /// As n grows with time/frame number we can´t do the calculation over the
    /// complete last n samples every time a new sample arrives and it is also
    /// quite sensitive to outliners. Instead of that we do an exponential
    /// smoothing.
    /// 
    /// The exponential smoothing factor a, is the relation between the period of
    /// time n we want to observe and the equivalent period of time we are observing.
    /// A high relation indicates that we trust each new sample a lot and vice verse.
    /// </summary>
    internal class FrameRateCalculator
    {
        private readonly double smoothingFactor;

        /// <summary>
        /// Zero means no interval has been measured yet, and CurrentFrameRate then reports 0.
        /// </summary>
        private double currentSecondsPerSample;

        private DateTime latestSampleTime;

        private int frameCounter;

        /// <param name="smoothingFactor">
        /// If smoothing factor is e.g. 0.02, the calculated frame rate will be smoothed 50 times.
        /// A smaller value gives a less responsive but more smooth frame rate behavior.
        /// </param>
        public FrameRateCalculator(double smoothingFactor)
        {
            Parameter.Requires(smoothingFactor >= 0);
            Parameter.Requires(smoothingFactor <= 1);

            this.smoothingFactor = smoothingFactor;
            this.Reset();
        }

        /// <summary>
        /// Current framerate, based on current secondsPerSample value.
        /// The first sample will return frame rate 0, since it is not yet
        /// calculable from one sample.
        /// </summary>
        public double CurrentFrameRate
        {
            get
            {
                if (this.currentSecondsPerSample == 0)
                {
                    return 0;
                }

                return 1 / this.currentSecondsPerSample;
            }
        }

        /// <summary>
        /// Appends a new sample time and uses of exponential smoothing to evalute the running mean frame/sample
        /// rate.
        /// </summary>
        public void Append(DateTime timestamp)
        {
            // DateTime.MinValue marks "no sample yet". A sample stamped with MinValue is therefore
            // treated as the first one again.
            if (this.latestSampleTime == DateTime.MinValue)
            {
                this.frameCounter = 1;
            }
            else
            {
                this.frameCounter++;
                // Timestamps are not checked for order. Equal or earlier timestamps feed zero or
                // negative intervals into the average.
                var secondsSinceLastSample = this.GetSecondsSinceLastSample(timestamp);
                this.currentSecondsPerSample = this.CalculateCurrentSecondsPerSample(secondsSinceLastSample, this.frameCounter);
            }

            this.latestSampleTime = timestamp;
        }

        /// <summary>
        /// Calculates what the frame rate would be if sample with supplied timestamp
        /// was appended.
        /// </summary>
        public double EvaluateAppend(DateTime timestamp)
        {
            if (this.latestSampleTime == DateTime.MinValue)
            {
                return 0;
            }

            var secondsSinceLastSample = this.GetSecondsSinceLastSample(timestamp);

            var secondsPerSample = this.CalculateCurrentSecondsPerSample(secondsSinceLastSample, this.frameCounter + 1);
            // This does not change any state. If the computed interval is 0, the double division
            // returns positive infinity.
            return 1 / secondsPerSample;
        }

        /// <summary>
        /// Resets the calculator
        /// </summary>
        public void Reset()
        {
            this.currentSecondsPerSample = 0;
            this.latestSampleTime = DateTime.MinValue;
            this.frameCounter = 0;
        }

        /// <summary>
        /// Calculates the seconds per sample, also known as the sample duration, on average.
        /// </summary>
        /// <param name="frameNumber">The number of the frame. The first frame does not count.</param>
        private double CalculateCurrentSecondsPerSample(double secondsSinceLastSample, int frameNumber)
        {
            // Both callers always pass at least 2. Append increments the counter from 1 before
            // calling, and EvaluateAppend is reached only after a first sample.
            Parameter.Requires(frameNumber > 1);

            // For frames 2 to 10, alpha = 1/(n-1) gives the exact running mean of the intervals.
            // Frame 2 uses alpha 1, which is the first interval alone. Frame 3 uses 0.5, the mean
            // of two intervals. After frame 10 the fixed smoothing factor applies. A factor of 0
            // freezes the value from then on.
            if (frameNumber <= 10)
            {
                // the first 10 frames will be calculated as a mean value
                var alpha = 1.0 / (frameNumber - 1);
                return (alpha * secondsSinceLastSample) + ((1.0 - alpha) * this.currentSecondsPerSample);
            }

            return (this.smoothingFactor * secondsSinceLastSample) + ((1.0 - this.smoothingFactor) * this.currentSecondsPerSample);
        }

        private double GetSecondsSinceLastSample(DateTime sampleTime)
        {
            return (sampleTime - this.latestSampleTime).TotalSeconds;
        }
    }
}

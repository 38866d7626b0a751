using System;

using Telvonex.Core.Contracts;

namespace CameraCompanion.Media.Streaming.Private
{
    /// <summary>
    /// Represents a data rate calculator.
    /// </summary>
    internal class DataRateCalculator : IDataRateCalculator
    {
        /// <summary>
        /// Initial Smoothing factor. This is value used in the generic filter when creating a new DataRateCalculator.
        /// </summary>
        private const double DefaultInitialSmoothingFactor = 0.30;

        /// <summary>
        /// Lowest usable value for the smoothing factor. This will be the input value to the generic filter.
        /// </summary>
        private const double DefaultLowestSmoothingFactor = 0.01;

        /// <summary>
        /// Smoothing factor is decreased for each sampling by this factor. When it reaches <see cref="lowestSmoothingFactor"/> the same smoothing factor will be used for all further samplings.
        /// </summary>
        private const double SmoothingFactorDecreaseStep = 0.01;

        private readonly double initialSmoothingFactor, lowestSmoothingFactor;
        /// <summary>
        /// Starts at the initial factor and drops by 0.01 on every Append. It stops dropping once
        /// it is at or below the lowest factor.
        /// </summary>
        private double smoothingFactor;
        private double currentSecondsPerSample;
        private double currentBytesPerSample;
        private DateTime latestSampleTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataRateCalculator"/> class.
        /// </summary>
        public DataRateCalculator()
            : this(DefaultInitialSmoothingFactor, DefaultLowestSmoothingFactor)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataRateCalculator"/> class.
        /// </summary>
        /// <param name="initialSmoothingFactor">The initial smoothing factor, used for creating the generic filter.</param>
        /// <param name="lowestSmoothingFactor">The lowest smoothing factor, used for creating the generic filter.</param>
        public DataRateCalculator(double initialSmoothingFactor, double lowestSmoothingFactor)
        {
            // Both factors must lie in [0, 1]. An initial factor below the lowest is not rejected.
            Parameter.Requires(initialSmoothingFactor >= 0.0);
            Parameter.Requires(lowestSmoothingFactor >= 0.0);
            Parameter.Requires(initialSmoothingFactor <= 1.0);
            Parameter.Requires(lowestSmoothingFactor <= 1.0);

            this.initialSmoothingFactor = initialSmoothingFactor;
            this.lowestSmoothingFactor = lowestSmoothingFactor;
            Reset();
        }

        #region IDataRateCalculator Members

        /// <summary>
        /// Gets the current data rate in bytes per second, or zero if no rate is known yet.
        /// </summary>
        public double CurrentDataRate
        {
            get
            {
                // Stays zero until a second sample has set an interval. It also stays zero if that
                // interval was exactly zero.
                return (currentSecondsPerSample == 0.0) ? 0 : currentBytesPerSample / currentSecondsPerSample;
            }
        }

        /// <summary>
        /// Appends a data sample to the data rate calculator.
        /// </summary>
        /// <param name="timestamp">Sample time stamp.</param>
        /// <param name="sizeInBytes">Size in bytes of the sample.</param>
        public void Append(DateTime timestamp, int sizeInBytes)
        {
            // The first sample only records its time, because an interval needs two timestamps.
            if (latestSampleTime == DateTime.MinValue)
            {
                currentBytesPerSample = 0;
            }
            else if (currentSecondsPerSample == 0.0)
            {
                // The second sample takes the raw interval but blends its size with zero bytes.
                // With the default 0.30, the factor is 0.29 here: 1000 bytes after 0.1 s gives 290
                // bytes per 0.1 s, or 2900 B/s.
                currentSecondsPerSample = GetSecondsSinceLastSample(timestamp);
                currentBytesPerSample = CalculateCurrentDataPerSample(sizeInBytes);
            }
            else
            {
                double currentSecs = GetSecondsSinceLastSample(timestamp);

                currentSecondsPerSample = CalculateCurrentSecondsPerSample(currentSecs);
                currentBytesPerSample = CalculateCurrentDataPerSample(sizeInBytes);
            }

            // The timestamp and the factor decay update on every sample, including the first.
            latestSampleTime = timestamp;
            DecreaseSmoothingFactor();
        }

        /// <summary>
        /// Evaluates the data rate including the specified data sample, but does not add the data sample to the data rate calculator.
        /// </summary>
        /// <param name="timestamp">Sample time stamp.</param>
        /// <param name="sizeInBytes">Size in bytes of the sample.</param>
        /// <returns>Current data rate including specified sample.</returns>
        public double EvaluateAppend(DateTime timestamp, int sizeInBytes)
        {
            double dataRate;
            // Mirrors Append but changes no state, so the smoothing factor does not decay.
            if (latestSampleTime == DateTime.MinValue)
            {
                dataRate = 0;
            }
            else if (currentSecondsPerSample == 0.0)
            {
                double currentSecs = GetSecondsSinceLastSample(timestamp);
                // If the timestamp equals the last sample time, currentSecs is 0 and the double
                // division yields Infinity or NaN.
                dataRate = CalculateCurrentDataPerSample(sizeInBytes) / currentSecs;
            }
            else
            {
                double currentSecs = GetSecondsSinceLastSample(timestamp);

                double secondsPerSample = CalculateCurrentSecondsPerSample(currentSecs);

                dataRate = CalculateCurrentDataPerSample(sizeInBytes) / secondsPerSample;
            }

            return dataRate;
        }

        /// <summary>
        /// Resets the state of the data rate calculator.
        /// </summary>
        public void Reset()
        {
            smoothingFactor = initialSmoothingFactor;
            currentSecondsPerSample = 0.0;
            currentBytesPerSample = 0.0;
            // DateTime.MinValue marks "no sample yet". A real sample stamped MinValue would also
            // be treated as the first.
            latestSampleTime = DateTime.MinValue;
        }

        #endregion

        private void DecreaseSmoothingFactor()
        {
            if (smoothingFactor > lowestSmoothingFactor)
                smoothingFactor = smoothingFactor - SmoothingFactorDecreaseStep;
        }

        private double CalculateCurrentSecondsPerSample(double secondsSinceLastSample)
        {
            // Exponential moving average. With factor 0.2, a new 0.5 s interval and a previous 1.0
            // s average: 0.2*0.5 + 0.8*1.0 = 0.9 s.
            return (smoothingFactor * secondsSinceLastSample) + ((1 - smoothingFactor) * currentSecondsPerSample);
        }

        private double GetSecondsSinceLastSample(DateTime sampleTime)
        {
            return (sampleTime - latestSampleTime).TotalSeconds;
        }

        private double CalculateCurrentDataPerSample(int size)
        {
            return (smoothingFactor * size) + ((1 - smoothingFactor) * currentBytesPerSample);
        }
    }
}

using System;

using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.MediaStreaming;

using CameraCompanion.Media.StreamingSessions;

namespace CameraCompanion.Media.Streaming.Private
{
    /// <summary>
    /// Pass-through filter that measures the rate of Data frames and reports it through a callback.
    /// Every frame is forwarded unchanged.
    /// </summary>
    internal class DataRateFilter : IDataRateFilter
    {
        public DataRateFilter(IDataRateCalculator dataRateCalculator, Action<DataRate> updateDataRateAction)
        {
            Parameter.RequiresNotNull(dataRateCalculator);

            this.dataRateCalculator = dataRateCalculator;
            // The callback is not null-checked here, but Write calls it for every Data frame.
            this.updateDataRateAction = updateDataRateAction;
        }

        public IMediaFrameWriteFilter Output
        {
            get
            {
                return output;
            }
            set
            {
                if (output != null)
                    throw new InvalidOperationException("Output filter already set");
                output = value;
            }
        }

        /// <summary>
        /// Start the filter.
        /// </summary>
        /// <exception cref="InvalidOperationException">The filter must have been provided an output filter before it can be started.</exception>
        public void Start()
        {
            if (output == null)
                throw new InvalidOperationException("Missing output filter.");

            Log.Debug("Start");

            // Resetting on every start keeps samples from an earlier run out of the new average.
            dataRateCalculator.Reset();
            output.Start();
        }

        /// <summary>
        /// Stop the filter.
        /// </summary>
        /// <exception cref="InvalidOperationException">The filter must have been provided an output filter before it can be stopped.</exception>
        public void Stop()
        {
            if (output == null)
                throw new InvalidOperationException("Output not set");

            Log.Debug("Stop");

            output.Stop();
        }

        /// <summary>
        /// Ask the filter to write data. 
        /// </summary>
        /// <param name="mediaFrame">Media frame to write.</param>
        /// <exception cref="ArgumentNullException">The mediaFrame parameter may not be null.</exception>
        public void Write(MediaFrame mediaFrame)
        {
            Parameter.RequiresNotNull(mediaFrame);

            if (mediaFrame.MajorFormat == MajorFormat.Data)
            {
                // The frame's StartTime is the sample timestamp and its payload length is the
                // sample size.
                dataRateCalculator.Append(mediaFrame.StartTime, mediaFrame.GetData().Length);

                // Reported after every Data frame, before forwarding; the value is zero until two
                // Data frames have arrived.
                updateDataRateAction(new DataRate(dataRateCalculator.CurrentDataRate));
            }

            // Runs after the rate update and also for non-Data frames.
            output.Write(mediaFrame);
        }

        private readonly IDataRateCalculator dataRateCalculator;
        private readonly Action<DataRate> updateDataRateAction;
        private IMediaFrameWriteFilter output;
    }
}

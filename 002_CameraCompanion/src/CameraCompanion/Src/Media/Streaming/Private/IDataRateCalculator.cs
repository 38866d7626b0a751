using System;

namespace CameraCompanion.Media.Streaming.Private
{
    internal interface IDataRateCalculator
    {
        /// <summary>
        /// Rate over the samples appended since the last Reset.
        /// </summary>
        double CurrentDataRate { get; }

        /// <summary>
        /// Records the sample and changes CurrentDataRate, unlike EvaluateAppend.
        /// </summary>
        void Append(DateTime timestamp, int sizeInBytes);
        
        /// <summary>
        /// Evaluates the data rate if the appended information is included.
        /// </summary>
        /// <param name="timestamp">Timestamp at which appended information took place.</param>
        /// <param name="sizeInBytes">Size of the data.</param>
        /// <returns>Resulting data rate.</returns>
        double EvaluateAppend(DateTime timestamp, int sizeInBytes);

        void Reset();
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.DateAndTime;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// The difference between a camera's clock and this computer's, and the stop time it gives a recording that the
    /// camera is still making.
    /// </summary>
    internal class TimeDifferenceHelper : ITimeDifferenceHelper
    {
        private readonly IDateClient dateClient;
        private readonly ITimeSource timeSource;

        public TimeDifferenceHelper(IDateClient dateClient, ITimeSource timeSource)
        {
            Parameter.RequiresNotNull(dateClient, "dateClient");
            Parameter.RequiresNotNull(timeSource, "timeSource");

            this.dateClient = dateClient;
            this.timeSource = timeSource;
        }

        /// <summary>
        /// Gets how far the camera's clock is ahead of this computer's (negative when it is behind).
        /// </summary>
        public async Task<TimeSpan> GetTimeDifferenceAsync(VapixDevice device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");

            var before = timeSource.GetUtcTime();
            var cameraTime = await dateClient.GetDateAndTimeAsync(device, ct).ConfigureAwait(false);
            var after = timeSource.GetUtcTime();

            // The camera read its clock about halfway through the request.
            var localTime = before + TimeSpan.FromTicks((after - before).Ticks / 2);
            return cameraTime - localTime;
        }

        /// <summary>
        /// Gets the stop time of a recording: its own, or, while the camera is still recording, the camera's time at the
        /// search (the search time on this computer's clock moved by the time difference), never before the start.
        /// </summary>
        public DateTime GetAdjustedStopTime(DateTime searchTime, DateTime startTime, DateTimeOffset startTimeLocal, DateTime? stopTime, TimeSpan timeDifference)
        {
            if (stopTime.HasValue)
            {
                return stopTime.Value;
            }

            var cameraTime = searchTime + timeDifference;
            if (cameraTime < startTime)
            {
                Log.Warn("The camera's clock ({0:o}) is before the start of its ongoing recording ({1:o}, local {2:o}).", cameraTime, startTime, startTimeLocal);
                return startTime;
            }

            return cameraTime;
        }
    }
}

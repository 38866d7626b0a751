/*
 * Fetches a device's time difference asynchronously. It also computes an adjusted stop time from
 * the search, start, local start and optional stop times, using a given time difference.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Telvonex.Vapix;

namespace CameraCompanion.Recordings.Private;

internal interface ITimeDifferenceHelper
{
    Task<TimeSpan> GetTimeDifferenceAsync(VapixDevice device, CancellationToken ct);

    DateTime GetAdjustedStopTime(
        DateTime searchTime,
        DateTime startTime,
        DateTimeOffset startTimeLocal,
        DateTime? stopTime,
        TimeSpan timeDifference
    );
}

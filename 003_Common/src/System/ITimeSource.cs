/*
 * Time abstraction declared in the System namespace: it exposes the local time zone, local and UTC
 * time, a cancellable delay and a CancellationTokenSource that cancels after a given time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace System
{
    public interface ITimeSource
    {
        TimeZoneInfo LocalTimeZoneInfo { get; }

        DateTime GetLocalTime();

        DateTime GetUtcTime();

        Task DelayAsync(TimeSpan dueTime, CancellationToken ct);

        CancellationTokenSource CreateCtsCanceledAfter(TimeSpan dueTime);
    }
}

using System.Security.Policy;
using Autofac;

namespace System
{
    /// <summary>
    /// Provides underlying time sources.
    /// </summary>
    public interface ITimeSource
    {
        /// <summary>
        /// Gets the local time zone.
        /// </summary>
        TimeZoneInfo LocalTimeZoneInfo { get; }

        /// <summary>
        /// Gets the local time.
        /// </summary>
        /// <returns>The local timer source.</returns>
        DateTime GetLocalTime();

        /// <summary>
        /// Gets the UTC time.
        /// </summary>
        /// <returns>The UTC timer source.</returns>
        DateTime GetUtcTime();

        /// <summary>
        /// Delay a time to wait, cancel with provided cancelation token.
        /// </summary>
        /// <param name="dueTime">A time to wait.</param>
        /// <param name="ct">A cancellation token.</param>
        /// <returns>Awaitable task.</returns>
        Threading.Tasks.Task DelayAsync(TimeSpan dueTime, Threading.CancellationToken ct);

        /// <summary>
        /// Returns a source that cancels itself after dueTime. The caller owns it and must dispose
        /// it.
        /// </summary>
        Threading.CancellationTokenSource CreateCtsCanceledAfter(TimeSpan dueTime);
    }
}

namespace System
{
    /// <summary>
    /// An implementation of <see cref="ITimeSource"/>.
    /// </summary>
    public class TimeSource : ITimeSource
    {
        public TimeZoneInfo LocalTimeZoneInfo { get { return TimeZoneInfo.Local; } }

        public DateTime GetLocalTime()
        {
            // DateTime.Now moves with daylight saving changes, so the difference between two
            // readings can be off by the daylight delta.
            return DateTime.Now;
        }

        public DateTime GetUtcTime()
        {
            return DateTime.UtcNow;
        }

        public Threading.Tasks.Task DelayAsync(TimeSpan dueTime, Threading.CancellationToken ct)
        {
            return Threading.Tasks.Task.Delay(dueTime, ct);
        }

        public Threading.CancellationTokenSource CreateCtsCanceledAfter(TimeSpan dueTime)
        {
            Threading.CancellationTokenSource cts = null;
            try
            {
                cts = new Threading.CancellationTokenSource();
                // CancelAfter throws ArgumentOutOfRangeException for a dueTime below -1 ms; the
                // finally then disposes the new source.
                cts.CancelAfter(dueTime);
                var result = cts;
                // Clearing cts hands ownership to the caller, so the finally does not dispose the
                // returned source.
                cts = null;
                return result;
            }
            finally
            {
                if (cts != null)
                {
                    cts.Dispose();
                }
            }
        }
    }
}

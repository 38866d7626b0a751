/*
 * Returns the current system time, either local or UTC, through ITimeSource.
 */
using System;

namespace CameraCompanion.Devices.Discovery.Private
{
    internal class TimeSource : ITimeSource
    {
        public DateTime GetLocalTime()
        {
            return DateTime.Now;
        }

        public DateTime GetUtcTime()
        {
            return DateTime.UtcNow;
        }
    }
}

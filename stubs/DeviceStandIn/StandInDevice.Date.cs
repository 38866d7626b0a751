// Stand-in for one network device: its clock.
using System;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        private TimeSpan clockOffset;

        /// <summary>The device's clock (UTC): this machine's clock until date.cgi sets it.</summary>
        public DateTime UtcTime
        {
            get
            {
                lock (sync)
                {
                    return DateTime.UtcNow + clockOffset;
                }
            }
        }

        /// <summary>Whether date.cgi has set the clock.</summary>
        public bool IsClockSet { get; private set; }

        internal void SetClock(DateTime utcTime)
        {
            lock (sync)
            {
                clockOffset = utcTime - DateTime.UtcNow;
                IsClockSet = true;
            }
        }
    }
}

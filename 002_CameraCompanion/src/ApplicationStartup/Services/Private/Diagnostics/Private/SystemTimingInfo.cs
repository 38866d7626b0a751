/*
 * Machine-wide idle, kernel and user CPU times from one native read. CpuUsage treats them as
 * running totals and subtracts two snapshots to get a load.
 */
using System;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal class SystemTimingInfo
    {
        public SystemTimingInfo(TimeSpan idleTime, TimeSpan kernelTime, TimeSpan userTime)
        {
            IdleTime = idleTime;
            KernelTime = kernelTime;
            UserTime = userTime;
        }

        public TimeSpan IdleTime { get; private set; }
        public TimeSpan KernelTime { get; private set; }
        public TimeSpan UserTime { get; private set; }
    }
}

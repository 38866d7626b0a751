/*
 * Snapshot of this process's times from CpuUsageHelper. CpuUsage subtracts the KernelTime and
 * UserTime of two snapshots, and ExitTime is null when the native exit time was zero.
 */
using System;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal class ProcessTimingInfo
    {
        public ProcessTimingInfo(DateTime creationTime, DateTime? exitTime, TimeSpan kernelTime, TimeSpan userTime)
        {
            CreationTime = creationTime;
            ExitTime = exitTime;
            KernelTime = kernelTime;
            UserTime = userTime;
        }

        public DateTime CreationTime { get; private set; }
        public DateTime? ExitTime { get; private set; }

        public TimeSpan KernelTime { get; private set; }
        public TimeSpan UserTime { get; private set; }
    }
}

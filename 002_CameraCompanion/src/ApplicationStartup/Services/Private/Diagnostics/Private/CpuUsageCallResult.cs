/*
 * Carries the loads computed by CpuUsage: total machine load, this process's share of all CPU
 * time, and the wall-clock time between the two samples.
 */
using System;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal class CpuUsageCallResult
    {
        public CpuUsageCallResult(double totalLoad, double processLoad, TimeSpan interval)
        {
            TotalLoad = totalLoad;
            ProcessLoad = processLoad;
            Interval = interval;
        }

        public double TotalLoad { get; private set; }
        public double ProcessLoad { get; private set; }
        public TimeSpan Interval { get; private set; }
    }
}

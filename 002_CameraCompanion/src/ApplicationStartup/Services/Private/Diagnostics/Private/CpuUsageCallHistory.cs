/*
 * Holds the system and process CPU time snapshots and the UTC time of one CpuUsage call, which
 * that class subtracts from the next call's values to get load and interval.
 */
using System;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal class CpuUsageCallHistory
    {
        public CpuUsageCallHistory(SystemTimingInfo previousSystemTimingInfo,
            ProcessTimingInfo previousProcessTimingInfo, DateTime lastTimeCalled)
        {
            PreviousSystemTimingInfo = previousSystemTimingInfo;
            PreviousProcessTimingInfo = previousProcessTimingInfo;
            LastTimeCalled = lastTimeCalled;
        }

        public SystemTimingInfo PreviousSystemTimingInfo { get; set; }
        public ProcessTimingInfo PreviousProcessTimingInfo { get; set; }
        public DateTime LastTimeCalled { get; set; }
    }
}

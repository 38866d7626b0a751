/*
 * Turns two snapshots of cumulative system and process CPU times into load percentages. Each call
 * reads fresh times and diffs them against the history passed in. It returns both the result and a
 * new history that the caller feeds into the next call.
 */
using System;
using Telvonex.Core.Logging;
using CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal class CpuUsage: ICpuUsage
    {
        private readonly ICpuUsageHelper cpuUsageHelper;
        private readonly ITimeSource timeSource;

        public CpuUsage(ICpuUsageHelper cpuUsageHelper, ITimeSource timeSource)
        {
            this.cpuUsageHelper = cpuUsageHelper;
            this.timeSource = timeSource;
        }

        public CpuUsageCallInfo GetCpuUsage(CpuUsageCallHistory callHistory)
        {
            var systemTimes = cpuUsageHelper.GetSystemTimes();
            var processTimes = cpuUsageHelper.GetCurrentProcessTimeInfo();
            // A failed read yields a null result and leaves the caller's history as it was.
            if (systemTimes == null || processTimes == null)
            {
                return new CpuUsageCallInfo(null, callHistory);
            }

            var callTimeUtc = timeSource.GetUtcTime();

            CpuUsageCallResult result = null;
            if (callHistory != null)
            {
                var systemKernelTimeDiff = systemTimes.KernelTime.Subtract(callHistory.PreviousSystemTimingInfo.KernelTime);
                var systemUserTimeDiff = systemTimes.UserTime.Subtract(callHistory.PreviousSystemTimingInfo.UserTime);
                var systemTotalTimeDiff = systemKernelTimeDiff + systemUserTimeDiff;

                var processKernelTimeDiff = processTimes.KernelTime.Subtract(callHistory.PreviousProcessTimingInfo.KernelTime);
                var processUserTimeDiff = processTimes.UserTime.Subtract(callHistory.PreviousProcessTimingInfo.UserTime);
                var processTotalTimeDiff = processKernelTimeDiff + processUserTimeDiff;

                var systemIdleTimeDiff = systemTimes.IdleTime.Subtract(callHistory.PreviousSystemTimingInfo.IdleTime);

                // A zero span between snapshots leaves the result null while the new history is
                // still returned, which avoids dividing by zero.
                if (systemTotalTimeDiff.TotalMilliseconds > 0)
                {
                    var interval = callTimeUtc.Subtract(callHistory.LastTimeCalled);
                    // Load is the non-idle share of kernel plus user time, with the idle counter
                    // subtracted from that same total. Example: kernel 6 s, user 2 s and idle 4 s
                    // give 100 - 100*4/8 = 50 %; process kernel 1 s plus user 1 s gives 100*2/8 =
                    // 25 %.
                    var totalLoad = 100.0 - 100.0 * systemIdleTimeDiff.Ticks / systemTotalTimeDiff.Ticks;
                    var processLoad = 100.0 * processTotalTimeDiff.Ticks / systemTotalTimeDiff.Ticks;
                    result = new CpuUsageCallResult(totalLoad, processLoad, interval);
                }
            }
            var history = new CpuUsageCallHistory(systemTimes, processTimes, callTimeUtc);
            return new CpuUsageCallInfo(result, history);
        }

    }
}

/*
 * Tests CpuUsage.GetCpuUsage, which turns two readings of system and process processor times into
 * load percentages. Each call reads the times through ICpuUsageHelper and the clock through
 * ITimeSource. It returns a result and a CallHistory that the caller passes back on the next call.
 * The first call, given null, only records that history. TimesHelper and FixedTime hold settable
 * values, so a test changes readings and clock between calls on one CpuUsage.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private;
using Xunit;

namespace CameraCompanion.Tests.Startup
{
    public class CpuUsageTests
    {
        /// <summary>
        /// The fixed UTC instant of every first call; later times and the process start time are
        /// measured from it.
        /// </summary>
        private static readonly DateTime FirstCall = new DateTime(2026, 3, 2, 12, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void FirstCallGivesNoLoadButKeepsTheTimesForTheNext()
        {
            var helper = new TimesHelper(SystemTiming(10, 20, 10), ProcessTiming(1, 1));

            // A null history marks a first call, so there are no earlier readings to subtract
            // from.
            var info = new CpuUsage(helper, new FixedTime(FirstCall)).GetCpuUsage(null);

            Assert.Null(info.Result);
            Assert.Same(helper.SystemTimes, info.CallHistory.PreviousSystemTimingInfo);
            Assert.Same(helper.ProcessTimes, info.CallHistory.PreviousProcessTimingInfo);
            Assert.Equal(FirstCall, info.CallHistory.LastTimeCalled);
        }

        [Fact]
        public void NextCallGivesTotalAndProcessLoadOverTheTimeSinceTheLast()
        {
            var helper = new TimesHelper(SystemTiming(10, 20, 10), ProcessTiming(1, 1));
            var time = new FixedTime(FirstCall);
            var cpuUsage = new CpuUsage(helper, time);
            var first = cpuUsage.GetCpuUsage(null);

            // 10 s of processor time passed (kernel time includes idle time): 6 s idle, 2 s of them in this process.
            helper.SystemTimes = SystemTiming(16, 28, 12);
            helper.ProcessTimes = ProcessTiming(1.5, 2.5);
            time.Now = FirstCall.AddMinutes(10);
            // The first call's history is passed back, and the load comes from the change between
            // its readings and the new ones.
            var next = cpuUsage.GetCpuUsage(first.CallHistory);

            // Worked: system deltas are idle 6, kernel 8 and user 2, so 10 s in all and 10 − 6 = 4
            // s busy, 40%; process deltas are kernel 0.5 and user 1.5, 2 s of 10, 20%.
            Assert.Equal(40.0, next.Result.TotalLoad, 6);
            Assert.Equal(20.0, next.Result.ProcessLoad, 6);
            // Interval is the wall-clock gap from the time source, ten minutes, not the 10 s of
            // processor time the percentages are taken over.
            Assert.Equal(TimeSpan.FromMinutes(10), next.Result.Interval);
            Assert.Same(helper.SystemTimes, next.CallHistory.PreviousSystemTimingInfo);
            Assert.Equal(time.Now, next.CallHistory.LastTimeCalled);
        }

        [Fact]
        public void WhenNoProcessorTimePassedThereIsNoLoadButTheHistoryMovesOn()
        {
            var helper = new TimesHelper(SystemTiming(10, 20, 10), ProcessTiming(1, 1));
            var time = new FixedTime(FirstCall);
            var cpuUsage = new CpuUsage(helper, time);
            var first = cpuUsage.GetCpuUsage(null);

            // Only the clock moves; the helper still returns the first call's times, so no
            // processor time passed between the calls.
            time.Now = FirstCall.AddSeconds(1);
            var next = cpuUsage.GetCpuUsage(first.CallHistory);

            Assert.Null(next.Result);
            Assert.Equal(time.Now, next.CallHistory.LastTimeCalled);
        }

        [Fact]
        public void WhenTimesCannotBeReadThereIsNoLoadAndTheLastHistoryIsKept()
        {
            var helper = new TimesHelper(SystemTiming(10, 20, 10), ProcessTiming(1, 1));
            var cpuUsage = new CpuUsage(helper, new FixedTime(FirstCall));
            var first = cpuUsage.GetCpuUsage(null);

            // A null reading means the times could not be read; each kind is tried on its own.
            helper.ProcessTimes = null;
            var withoutProcessTimes = cpuUsage.GetCpuUsage(first.CallHistory);
            helper.ProcessTimes = ProcessTiming(2, 2);
            helper.SystemTimes = null;
            // Both calls pass the first call's history, so Same below shows it comes back as it
            // was and is not replaced.
            var withoutSystemTimes = cpuUsage.GetCpuUsage(first.CallHistory);

            Assert.Null(withoutProcessTimes.Result);
            Assert.Same(first.CallHistory, withoutProcessTimes.CallHistory);
            Assert.Null(withoutSystemTimes.Result);
            Assert.Same(first.CallHistory, withoutSystemTimes.CallHistory);
        }

        private static SystemTimingInfo SystemTiming(double idleSeconds, double kernelSeconds, double userSeconds)
        {
            return new SystemTimingInfo(TimeSpan.FromSeconds(idleSeconds), TimeSpan.FromSeconds(kernelSeconds), TimeSpan.FromSeconds(userSeconds));
        }

        private static ProcessTimingInfo ProcessTiming(double kernelSeconds, double userSeconds)
        {
            // The start time is an hour before FirstCall and the second argument is null; only
            // kernel and user times differ between readings.
            return new ProcessTimingInfo(FirstCall.AddHours(-1), null, TimeSpan.FromSeconds(kernelSeconds), TimeSpan.FromSeconds(userSeconds));
        }

        /// <summary>
        /// Returns whatever its properties hold when CpuUsage asks, so assigning them, null
        /// included, sets the next reading.
        /// </summary>
        private class TimesHelper : ICpuUsageHelper
        {
            public TimesHelper(SystemTimingInfo systemTimes, ProcessTimingInfo processTimes)
            {
                SystemTimes = systemTimes;
                ProcessTimes = processTimes;
            }

            public SystemTimingInfo SystemTimes { get; set; }

            public ProcessTimingInfo ProcessTimes { get; set; }

            public SystemTimingInfo GetSystemTimes()
            {
                return SystemTimes;
            }

            public ProcessTimingInfo GetCurrentProcessTimeInfo()
            {
                return ProcessTimes;
            }
        }

        /// <summary>
        /// A clock that stays at Now until a test assigns it; local and UTC time are the same
        /// value, and DelayAsync completes at once.
        /// </summary>
        private class FixedTime : ITimeSource
        {
            public FixedTime(DateTime now)
            {
                Now = now;
            }

            public DateTime Now { get; set; }

            public TimeZoneInfo LocalTimeZoneInfo
            {
                get { return TimeZoneInfo.Utc; }
            }

            public DateTime GetLocalTime()
            {
                return Now;
            }

            public DateTime GetUtcTime()
            {
                return Now;
            }

            public Task DelayAsync(TimeSpan dueTime, CancellationToken ct)
            {
                return Task.CompletedTask;
            }

            public CancellationTokenSource CreateCtsCanceledAfter(TimeSpan dueTime)
            {
                return new CancellationTokenSource(dueTime);
            }
        }
    }
}

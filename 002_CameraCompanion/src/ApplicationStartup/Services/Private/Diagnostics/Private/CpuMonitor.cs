/*
 * Logs the machine-wide and own-process CPU load every ten minutes on a background loop, raising
 * the level to a warning above 80 percent. Start begins one loop that takes a baseline sample
 * through ICpuUsage. After each delay the loop passes the previous call history back in, so each
 * result covers the time since the last sample. A Suspend power event cancels the running loop,
 * and Resume starts a fresh loop with a new baseline and a new cancellation source.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private;
using Microsoft.Win32;
using Telvonex.Core.Threading;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal class CpuMonitor : ICpuMonitor
    {
        
        private static readonly TimeSpan PollingInterval = TimeSpan.FromMinutes(10);
        /// <summary>
        /// The comparison is strict: a total load of exactly 80.0 logs at Info, and 80.1 logs at
        /// Warn.
        /// </summary>
        private const double WarnCpuLoadLimitPercent = 80.0;

        private readonly ICpuUsage cpuUsage;

        public CpuMonitor(ICpuUsage cpuUsage)
        {
            this.cpuUsage = cpuUsage;
        }

        public void Start()
        {
            StartMonitorCpuLoad();
        }

        private void StartMonitorCpuLoad()
        {
            var cts = new CancellationTokenSource();

            // Declared as null first so the lambda can refer to itself and unsubscribe on Resume;
            // each start subscribes its own handler.
            PowerModeChangedEventHandler powerModeChangedEventHandler = null;
            powerModeChangedEventHandler = delegate(object o, PowerModeChangedEventArgs e)
            {
                if (e.Mode == PowerModes.Suspend)
                {
                    Log.Info("PowerModeChanged - Suspend");
                    cts.Cancel();
                }
                else if (e.Mode == PowerModes.Resume)
                {
                    Log.Info("PowerModeChanged - Resume");
                    // Removing this handler before restarting means later power events reach the
                    // new loop's handler rather than this one as well.
                    SystemEvents.PowerModeChanged -= powerModeChangedEventHandler;
                    StartMonitorCpuLoad();
                }
            };
            SystemEvents.PowerModeChanged += powerModeChangedEventHandler;

            Log.Context(() => MonitorCpuLoadAsync(cts.Token)).FailOnFaulted();
        }

        private async Task MonitorCpuLoadAsync(CancellationToken ct)
        {
            await Task.Run(async () =>
            {
                Log.Info("Start CPU scheduler");
                // Baseline sample with no history: its Result is null, and only its CallHistory is
                // used, by the first poll.
                var callInfo = cpuUsage.GetCpuUsage(null);
                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Delay(PollingInterval, ct);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }

                    // After a failed sample CpuUsage hands back the history it was given, so the
                    // next poll still measures from the last good sample.
                    callInfo = cpuUsage.GetCpuUsage(callInfo.CallHistory);

                    if (callInfo.Result == null)
                    {
                        Log.Warn("Failed to retrieve CPU times.");
                    }
                    else if (callInfo.Result.TotalLoad > WarnCpuLoadLimitPercent)
                    {
                        Log.Warn(CreateLogString(callInfo));
                    }
                    else
                    {
                        Log.Info(CreateLogString(callInfo));
                    }
                }
                Log.Info("Stop CPU scheduler");
            }, ct);
        }

        private static string CreateLogString(CpuUsageCallInfo cpuLoadInfo)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "Total CPU load: {0:0.#}%,\tProcess CPU load: {1:0.#}%, Interval: {2:0} s",
                cpuLoadInfo.Result.TotalLoad, cpuLoadInfo.Result.ProcessLoad, cpuLoadInfo.Result.Interval.TotalSeconds);
        }
    }
}

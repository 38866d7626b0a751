/*
 * Logs memory, handle and thread figures of the running process, first right away and then
 * repeatedly on a one-shot timer that each callback re-arms. Suspend stops the timer, and Resume
 * re-arms it with a full interval. Dispose stops and releases the timer and removes the
 * power-event subscription. One lock guards every access to the timer field, so a callback or
 * power event that runs during Dispose finds the field null instead of a released timer.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Microsoft.Win32;
using Timer = System.Threading.Timer;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal class ResourceMonitor : IResourceMonitor, IDisposable
    {
        private readonly object syncRoot = new object();

        /// <summary>
        /// Milliseconds between log rounds, read once at construction; Timer.Change takes its int
        /// arguments as milliseconds.
        /// </summary>
        private readonly int diagnosticsLogInterval;

        private Timer timer;
        private bool disposed;

        public ResourceMonitor(IDiagnosticsLoggingIntervalSetting logIntervalSetting)
        {
            diagnosticsLogInterval = logIntervalSetting.Value;
        }

        public void Start()
        {
            Log.Info("Resource monitor started");
            // A due time of 0 logs at once, and an infinite period makes the timer fire only once,
            // so a slow logging round cannot overlap the next.
            timer = new Timer(TimerCallback, null, 0, Timeout.Infinite);
            SystemEvents.PowerModeChanged += PowerModeChanged;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    lock (syncRoot)
                    {
                        if (timer != null)
                        {
                            timer.Change(Timeout.Infinite, Timeout.Infinite);
                            timer.Dispose();
                            timer = null;
                        }
                    }

                    // SystemEvents is static and keeps a reference to this handler, so
                    // unsubscribing lets the instance be collected.
                    SystemEvents.PowerModeChanged -= PowerModeChanged;
                }
            }
            // Set for both disposing values, so any later call does nothing.
            disposed = true;
        }

        private void TimerCallback(object obj)
        {
            LogResourceUsage();
            lock (syncRoot)
            {
                if (timer != null)
                {
                    // Re-armed only after logging finishes, so the spacing between rounds is the
                    // interval plus the logging time.
                    timer.Change(diagnosticsLogInterval, Timeout.Infinite); // Keep running - i.e. make use of fire once semantics
                }
            }
        }

        private void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                Log.Info("PowerModeChanged - Suspend");
                lock (syncRoot)
                {
                    if (timer != null)
                    {
                        timer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }
            }
            else if (e.Mode == PowerModes.Resume)
            {
                Log.Info("PowerModeChanged - Resume");
                lock (syncRoot)
                {
                    if (timer != null)
                    {
                        // After a resume, the next log comes a full interval later rather than
                        // immediately.
                        timer.Change(diagnosticsLogInterval, Timeout.Infinite);
                    }
                }
            }
        }

        private static void LogResourceUsage()
        {
            LogMemoryUsage();
            LogThreadAndHandleUsage();
        }

        private static void LogMemoryUsage()
        {
            var currentProcess = Process.GetCurrentProcess();
            // GC.GetTotalMemory(false) reports managed heap use without forcing a collection,
            // shown next to the operating system's figures for private bytes and working set.
            Log.Info(
                "Total .NET memory: {0},\tPrivateMemorySize: {1},\tWorkingSet: {2}",
                DataSizeToString.FromBytes(GC.GetTotalMemory(false)),
                DataSizeToString.FromBytes(currentProcess.PrivateMemorySize64),
                DataSizeToString.FromBytes(currentProcess.WorkingSet64));
        }

        private static void LogThreadAndHandleUsage()
        {
            var process = Process.GetCurrentProcess();
            Log.Info("Handle count: {0}, threads: {1}, LongRunningThreads current: {2} peak: {3}",
                process.HandleCount, process.Threads.Count, LongRunningTask.ThreadCount, LongRunningTask.PeakThreadCount);

            int minAvailableWorkerThreads, minAvailableAsyncIOThreads;
            // Reports the threads currently free in the pool for worker and I/O completion work,
            // not the configured minimums.
            ThreadPool.GetAvailableThreads(out minAvailableWorkerThreads, out minAvailableAsyncIOThreads);
            Log.Info("Thread pool available threads: worker: {0}, async: {1}",
                minAvailableWorkerThreads, minAvailableAsyncIOThreads);
        }
    }
}

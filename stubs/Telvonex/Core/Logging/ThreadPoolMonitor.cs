// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): logs the thread pool's free worker threads
// once a minute and warns when they run low.
using System;
using System.Threading;

namespace Telvonex.Core.Logging
{
    public class ThreadPoolMonitor : IThreadPoolMonitor
    {
        private static readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(1);

        private readonly object syncRoot = new object();
        private Timer timer;

        public void Start()
        {
            lock (syncRoot)
            {
                if (timer != null)
                {
                    return;
                }

                timer = new Timer(Check, null, TimeSpan.Zero, CheckInterval);
            }

            Log.Info("Thread pool monitor started");
        }

        private static void Check(object state)
        {
            int availableWorkers, availableIo, maxWorkers, maxIo, minWorkers, minIo;
            ThreadPool.GetAvailableThreads(out availableWorkers, out availableIo);
            ThreadPool.GetMaxThreads(out maxWorkers, out maxIo);
            ThreadPool.GetMinThreads(out minWorkers, out minIo);
            var queuedWorkItems = ThreadPool.PendingWorkItemCount;

            const string Format = "Thread pool worker threads: available {0} of {1} (minimum {2}), I/O threads: available {3} of {4}, queued work items: {5}";
            if (IsLow(availableWorkers, maxWorkers, minWorkers, queuedWorkItems))
            {
                Log.Warn("Thread pool is running low. " + Format, availableWorkers, maxWorkers, minWorkers, availableIo, maxIo, queuedWorkItems);
            }
            else
            {
                Log.Info(Format, availableWorkers, maxWorkers, minWorkers, availableIo, maxIo, queuedWorkItems);
            }
        }

        // Low: under a tenth of the maximum is free, or every thread the pool starts at once (its minimum) is busy
        // while work waits, since beyond the minimum the pool adds threads only slowly.
        private static bool IsLow(int availableWorkers, int maxWorkers, int minWorkers, long queuedWorkItems)
        {
            var busyWorkers = maxWorkers - availableWorkers;
            return availableWorkers < maxWorkers / 10 || (busyWorkers >= minWorkers && queuedWorkItems > 0);
        }
    }
}

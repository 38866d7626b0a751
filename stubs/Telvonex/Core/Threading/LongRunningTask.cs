// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Threading): runs work that blocks for long on a
// thread of its own, and counts those threads.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Core.Threading
{
    public static class LongRunningTask
    {
        private static int threadCount;
        private static int peakThreadCount;

        public static int ThreadCount
        {
            get { return Volatile.Read(ref threadCount); }
        }

        public static int PeakThreadCount
        {
            get { return Volatile.Read(ref peakThreadCount); }
        }

        public static Task Run(Action action)
        {
            return Run<object>(() =>
            {
                action();
                return null;
            });
        }

        public static Task<T> Run<T>(Func<T> function)
        {
            return Task.Factory.StartNew(() =>
            {
                var count = Interlocked.Increment(ref threadCount);
                int peak;
                while (count > (peak = Volatile.Read(ref peakThreadCount))
                    && Interlocked.CompareExchange(ref peakThreadCount, count, peak) != peak)
                {
                }

                try
                {
                    return function();
                }
                finally
                {
                    Interlocked.Decrement(ref threadCount);
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
    }
}

// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Threading): runs tasks on threads of its own in the
// single-threaded apartment that COM objects need (where the system has apartments).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Core.Threading
{
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly BlockingCollection<Task> tasks = new BlockingCollection<Task>();
        private readonly List<Thread> threads;

        public StaTaskScheduler(int numberOfThreads)
        {
            if (numberOfThreads < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(numberOfThreads));
            }

            threads = Enumerable.Range(0, numberOfThreads).Select(i =>
            {
                var thread = new Thread(() =>
                {
                    foreach (var task in tasks.GetConsumingEnumerable())
                    {
                        TryExecuteTask(task);
                    }
                });
                thread.IsBackground = true;
                thread.Name = "STA " + i;
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();
                return thread;
            }).ToList();
        }

        public override int MaximumConcurrencyLevel
        {
            get { return threads.Count; }
        }

        public void Dispose()
        {
            tasks.CompleteAdding();
            foreach (var thread in threads)
            {
                thread.Join();
            }

            tasks.Dispose();
        }

        protected override void QueueTask(Task task)
        {
            tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return tasks.ToArray();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return threads.Contains(Thread.CurrentThread) && TryExecuteTask(task);
        }
    }
}

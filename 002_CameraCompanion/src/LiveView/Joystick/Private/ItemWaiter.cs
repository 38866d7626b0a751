/*
 * Single-slot hand-off between a producer calling Add and a consumer calling TakeAsync, keeping
 * only the latest unread item. One TaskCompletionSource is current at a time. Add either completes
 * the source a waiting consumer holds, or replaces an already completed one so that older unread
 * items are dropped. Once the constructor's token fires, the current task is cancelled for good,
 * and later Add and TakeAsync calls see that cancelled task.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LiveView.Joystick.Private
{
    internal class ItemWaiter<T> : IItemWaiter<T>
    {
        /// <summary>
        /// Set when a consumer holds the pending task. The next Add must then install a fresh
        /// source after completing the held one.
        /// </summary>
        private bool taken;
        private readonly object queueLock = new object();

        private TaskCompletionSource<T> currentTask = new TaskCompletionSource<T>();

        public ItemWaiter(CancellationToken ct)
        {
            CancellationTokenRegistration? ctr = null;
            ctr = ct.Register(() => Cancel(ctr));
        }

        public void Add(T item)
        {
            TaskCompletionSource<T> taskToCompleteNow = null;

            lock (queueLock)
            {
                if (currentTask.Task.IsCanceled)
                {
                    return;
                }

                // The unread item is replaced, so Add(a), Add(b), then TakeAsync yields b.
                if (currentTask.Task.IsCompleted)
                {
                    currentTask = new TaskCompletionSource<T>();
                    currentTask.TrySetResult(item);
                    return;
                }

                taskToCompleteNow = currentTask;
                // If no consumer is waiting, the completed source stays current so the next
                // TakeAsync returns it immediately.
                if (taken)
                {
                    currentTask = new TaskCompletionSource<T>();
                    taken = false;
                }
            }

            // Completion happens outside the lock, so continuations that run synchronously do not
            // execute while the lock is held.
            taskToCompleteNow?.TrySetResult(item);
        }

        public Task<T> TakeAsync()
        {
            lock (queueLock)
            {
                if (currentTask.Task.IsCanceled)
                {
                    return currentTask.Task;
                }

                if (currentTask.Task.IsCompleted)
                {
                    var lastestAddedTask = currentTask;
                    currentTask = new TaskCompletionSource<T>();
                    taken = false;
                    return lastestAddedTask.Task;
                }

                taken = true;
                return currentTask.Task;
            }
        }

        private void Cancel(CancellationTokenRegistration? ctr)
        {
            lock (queueLock)
            {
                // A completed but unread item is discarded, so cancellation takes effect even when
                // an item is waiting.
                if (currentTask.Task.IsCompleted)
                {
                    currentTask = new TaskCompletionSource<T>();
                }

                currentTask.TrySetCanceled();

                if (ctr.HasValue)
                {
                    ctr.Value.Dispose();
                }
            }
        }
    }
}

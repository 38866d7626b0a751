/*
 * Provides an asynchronous lock keyed by serial number, allowing one holder per key and queuing
 * later callers in arrival order. A key present in the waiters dictionary means it is held, and
 * its list holds the pending waiters. Disposing the returned releaser hands the lock straight to
 * the first waiter, or removes the key when none remain. Cancelling a queued waiter removes it and
 * cancels its task.
 */
using System;
using System.Collections.Generic;
using Telvonex.Core.Contracts;

namespace Common.Threading
{
    public class AsyncDeviceLock
    {
        readonly object syncRoot = new object();
        /// <summary>
        /// Maps each held key to its FIFO queue of pending waiters; every access happens under
        /// syncRoot.
        /// </summary>
        readonly Dictionary<string, List<global::System.Threading.Tasks.TaskCompletionSource<IDisposable>>> waiters =
            new Dictionary<string, List<global::System.Threading.Tasks.TaskCompletionSource<IDisposable>>>();

        public global::System.Threading.Tasks.Task<IDisposable> LockAsync(string serialNumber, global::System.Threading.CancellationToken ct = default)
        {
            lock (syncRoot)
            {
                if (IsFree(serialNumber))
                {
                    waiters[serialNumber] =
                        new List<global::System.Threading.Tasks.TaskCompletionSource<IDisposable>>();
                    // A free key is taken at once, and the caller gets an already-completed task.
                    return global::System.Threading.Tasks.Task.FromResult<IDisposable>(new Releaser(this, serialNumber));
                }

                // See comment in Nito.AsyncEx/AsyncLock.cs for details on why TaskCreationOptions.RunContinuationsAsynchronously is not used.
                var waiter = new global::System.Threading.Tasks.TaskCompletionSource<IDisposable>();
                waiters[serialNumber].Add(waiter);
                // If this fires after the waiter was granted, the waiter is no longer queued and
                // nothing happens.
                ct.Register(() =>
                {
                    CancellationRequested(waiter, serialNumber);
                });
                return waiter.Task;
            }
        }

        protected bool IsFree(string serialNumber)
        {
            return waiters.ContainsKey(serialNumber) == false;
        }

        void CancellationRequested(global::System.Threading.Tasks.TaskCompletionSource<IDisposable> waiter, string serialNumber)
        {
            var removed = false;
            lock (syncRoot)
            {
                if (waiters.ContainsKey(serialNumber) && waiters[serialNumber].Contains(waiter))
                {
                    waiters[serialNumber].Remove(waiter);
                    removed = true;
                }
            }

            // The task is cancelled outside the lock, so the caller's continuations do not run
            // while syncRoot is held.
            if (removed)
                waiter.SetCanceled();
        }

        void Release(string serialNumber)
        {
            global::System.Threading.Tasks.TaskCompletionSource<IDisposable> toRelease = null;

            lock (syncRoot)
            {
                var waiterList = waiters[serialNumber];

                if (waiterList.Count > 0)
                {
                    toRelease = waiterList[0];
                    waiterList.RemoveAt(0);
                }
                else
                {
                    // With nobody waiting, the key is removed, which makes IsFree true again.
                    waiters.Remove(serialNumber);
                }
            }

            // Ownership passes directly to the dequeued waiter with a new releaser; the key stays
            // in the dictionary, so it remains held throughout.
            if (toRelease != null)
                toRelease.SetResult(new Releaser(this, serialNumber));
        }

        class Releaser : IDisposable
        {
            readonly string serialNumber;
            readonly AsyncDeviceLock creator;
            bool isDisposed;

            internal Releaser(AsyncDeviceLock creator, string serialNumber)
            {
                Parameter.RequiresNotNull(creator);
                this.serialNumber = serialNumber;
                this.creator = creator;
                isDisposed = false;
            }

            public void Dispose()
            {
                // The flag makes repeated Dispose calls release the lock only once.
                if (isDisposed == false)
                {
                    creator.Release(serialNumber);
                    isDisposed = true;
                }
            }
        }
    }
}

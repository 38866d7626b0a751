// Stand-in for the maker's library LantaRia (DirectShow video element): a call (delegate and arguments) queued on an AsyncDispatcher.
using System;
using System.Threading;

namespace LantaRia
{
    public sealed class WorkItem : IAsyncResult
    {
        private readonly object sync = new object();
        private ManualResetEvent waitHandle;
        private bool isCompleted;

        internal WorkItem(Delegate method, AsyncCallback callback, WorkItemGroup group, object userState, object[] arguments)
        {
            this.Method = method ?? throw new ArgumentNullException(nameof(method));
            this.Callback = callback;
            this.Group = group;
            this.AsyncState = userState;
            this.Arguments = arguments ?? new object[0];
        }

        internal Delegate Method { get; }

        internal AsyncCallback Callback { get; }

        internal WorkItemGroup Group { get; }

        internal object[] Arguments { get; }

        internal object Result { get; private set; }

        internal Exception Error { get; private set; }

        public object AsyncState { get; }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get
            {
                lock (this.sync)
                {
                    return this.isCompleted;
                }
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (this.sync)
                {
                    if (this.waitHandle == null)
                    {
                        this.waitHandle = new ManualResetEvent(this.isCompleted);
                    }

                    return this.waitHandle;
                }
            }
        }

        // Marks the item done, wakes the waiters; the caller then invokes Callback.
        internal bool Complete(object result, Exception error)
        {
            lock (this.sync)
            {
                if (this.isCompleted)
                {
                    return false;
                }

                this.Result = result;
                this.Error = error;
                this.isCompleted = true;
                this.waitHandle?.Set();
                return true;
            }
        }
    }
}

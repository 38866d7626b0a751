// Stand-in for the maker's library LantaRia (DirectShow video element): a dedicated worker thread that runs queued work items in order.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using log4net;

namespace LantaRia
{
    public sealed class AsyncDispatcher
    {
        // How often the idle callback runs while a connector is set.
        private static readonly TimeSpan IdleInterval = TimeSpan.FromMilliseconds(100);

        private static readonly ILog Logger = LogManager.GetLogger("LantaRia.AsyncDispatcher");

        private readonly object sync = new object();
        private readonly LinkedList<WorkItem> queue = new LinkedList<WorkItem>();
        private readonly ThreadStart idleCallback;
        private readonly Thread thread;
        private IntPtr connector;
        private bool isShutdown;

        // idleCallback runs on the worker thread, between work items, while a connector is set.
        public AsyncDispatcher(ThreadStart idleCallback)
        {
            this.idleCallback = idleCallback;
            this.thread = new Thread(this.Run);
            this.thread.IsBackground = true;
            this.thread.Name = "LantaRia.AsyncDispatcher";
            this.thread.Start();
        }

        public void SetDShowConnector(IntPtr connector)
        {
            lock (this.sync)
            {
                this.connector = connector;
                Monitor.PulseAll(this.sync);
            }
        }

        public WorkItem CreateWorkItem(Delegate method, AsyncCallback callback, WorkItemGroup group, object userState, object[] arguments)
        {
            return new WorkItem(method, callback, group, userState, arguments);
        }

        public IAsyncResult BeginWorkItem(Delegate method, AsyncCallback callback, WorkItemGroup group, object userState, object[] arguments)
        {
            return this.BeginWorkItem(this.CreateWorkItem(method, callback, group, userState, arguments));
        }

        public IAsyncResult BeginWorkItem(WorkItem workItem)
        {
            if (workItem == null)
            {
                throw new ArgumentNullException(nameof(workItem));
            }

            this.Enqueue(workItem, false);
            return workItem;
        }

        // Drops every item that still waits in the queue, then queues this one.
        public IAsyncResult BeginWorkItemWithClear(Delegate method, AsyncCallback callback, object userState, object[] arguments)
        {
            WorkItem workItem = this.CreateWorkItem(method, callback, WorkItemGroup.Undefined, userState, arguments);
            this.Enqueue(workItem, true);
            return workItem;
        }

        // Waits for the item; returns what its delegate returned, or throws what it threw.
        public object EndWorkItem(IAsyncResult asyncResult)
        {
            WorkItem workItem = asyncResult as WorkItem;
            if (workItem == null)
            {
                throw new ArgumentException("The result was not returned by an AsyncDispatcher.", nameof(asyncResult));
            }

            if (!workItem.IsCompleted)
            {
                workItem.AsyncWaitHandle.WaitOne();
            }

            if (workItem.Error != null)
            {
                ExceptionDispatchInfo.Capture(workItem.Error).Throw();
            }

            return workItem.Result;
        }

        // Runs the delegate on the worker thread and waits for its result.
        public object DoWorkItem(Delegate method, WorkItemGroup group, object[] arguments)
        {
            WorkItem workItem = this.CreateWorkItem(method, null, group, null, arguments);
            if (Thread.CurrentThread == this.thread)
            {
                this.Execute(workItem);
            }
            else
            {
                this.Enqueue(workItem, false);
            }

            return this.EndWorkItem(workItem);
        }

        // The worker runs the items already queued, then ends; later items are refused.
        public void Shutdown()
        {
            lock (this.sync)
            {
                this.isShutdown = true;
                Monitor.PulseAll(this.sync);
            }
        }

        private void Enqueue(WorkItem workItem, bool clear)
        {
            List<WorkItem> dropped = new List<WorkItem>();
            bool refused = false;
            bool ignored = false;

            lock (this.sync)
            {
                if (this.isShutdown)
                {
                    refused = true;
                }
                else if ((workItem.Group & WorkItemGroup.Ignorable) != 0 && this.queue.Count > 0)
                {
                    ignored = true;
                }
                else
                {
                    if (clear)
                    {
                        dropped.AddRange(this.queue);
                        this.queue.Clear();
                    }
                    else if ((workItem.Group & WorkItemGroup.Exclusive) != 0)
                    {
                        for (LinkedListNode<WorkItem> node = this.queue.First; node != null;)
                        {
                            LinkedListNode<WorkItem> next = node.Next;
                            if (node.Value.Group == workItem.Group)
                            {
                                dropped.Add(node.Value);
                                this.queue.Remove(node);
                            }

                            node = next;
                        }
                    }

                    this.queue.AddLast(workItem);
                    Monitor.PulseAll(this.sync);
                }
            }

            foreach (WorkItem item in dropped)
            {
                this.Finish(item, null, new OperationCanceledException("The work item was replaced before it ran."));
            }

            if (refused)
            {
                this.Finish(workItem, null, new ObjectDisposedException(nameof(AsyncDispatcher), "The dispatcher is shut down."));
            }
            else if (ignored)
            {
                this.Finish(workItem, null, null);
            }
        }

        private void Run()
        {
            while (true)
            {
                WorkItem workItem = null;
                bool runIdle = false;

                lock (this.sync)
                {
                    if (this.queue.Count == 0)
                    {
                        if (this.isShutdown)
                        {
                            return;
                        }

                        if (this.connector == IntPtr.Zero)
                        {
                            Monitor.Wait(this.sync);
                        }
                        else if (!Monitor.Wait(this.sync, IdleInterval))
                        {
                            runIdle = this.connector != IntPtr.Zero;
                        }
                    }

                    if (this.queue.Count > 0)
                    {
                        workItem = this.queue.First.Value;
                        this.queue.RemoveFirst();
                    }
                }

                if (workItem != null)
                {
                    this.Execute(workItem);
                }
                else if (runIdle && this.idleCallback != null)
                {
                    try
                    {
                        this.idleCallback();
                    }
                    catch (Exception e)
                    {
                        Logger.Error("The idle callback failed.", e);
                    }
                }
            }
        }

        private void Execute(WorkItem workItem)
        {
            object result = null;
            Exception error = null;

            try
            {
                result = workItem.Method.DynamicInvoke(workItem.Arguments);
            }
            catch (TargetInvocationException e)
            {
                error = e.InnerException ?? e;
            }
            catch (Exception e)
            {
                error = e;
            }

            if (error != null)
            {
                Logger.Warn("A work item failed: " + workItem.Method.Method.Name, error);
            }

            this.Finish(workItem, result, error);
        }

        private void Finish(WorkItem workItem, object result, Exception error)
        {
            if (workItem.Complete(result, error) && workItem.Callback != null)
            {
                try
                {
                    workItem.Callback(workItem);
                }
                catch (Exception e)
                {
                    Logger.Error("A work item callback failed.", e);
                }
            }
        }
    }
}

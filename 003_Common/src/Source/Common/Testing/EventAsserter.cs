using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace Common.Testing
{
    /// <summary>
    /// Provides an utility class for testing asynchonous events.
    /// </summary>
    /// <typeparam name="T">The type of the EventArgs.</typeparam>
    public class EventAsserter<T> : IDisposable where T : EventArgs
    {
        /// <summary>
        /// Waits longer than this log a warning but go on until the full time limit.
        /// </summary>
        private static readonly TimeSpan DefaultWarnTimeLimit = TimeSpan.FromMilliseconds(100);

        private readonly object syncRoot = new object();        
        /// <summary>
        /// Arguments and senders are enqueued and dequeued together under syncRoot, so entry n of
        /// each queue belongs to the same event.
        /// </summary>
        private readonly Queue<T> eventArgsQueue;
        private readonly Queue<object> senderQueue;
        /// <summary>
        /// Counts queued events. Each Release pairs with one Enqueue, and each successful WaitOne
        /// with one Dequeue.
        /// </summary>
        private readonly Semaphore semaphore = new Semaphore(0, Int32.MaxValue);
        private T receivedEventArgs;
        private object receivedSender;
        private bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventAsserter{T}"/> class.
        /// </summary>
        public EventAsserter()
        {
            eventArgsQueue = new Queue<T>();
            senderQueue = new Queue<object>();
            receivedEventArgs = null;
            // Expecting events by default. Set it to false to make any delivery throw.
            IsExpectingEvent = true;
            receivedSender = null;
        }        

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expecting event.
        /// </summary>
        public bool IsExpectingEvent { get; set; }

        public T ReceivedEventArgs
        {
            get
            {
                lock (syncRoot)
                {
                    return receivedEventArgs;
                }
            }
        }

        public object ReceivedSender
        {
            get
            {
                lock (syncRoot)
                {
                    return receivedSender;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="EventHandler"/> for handling events.
        /// </summary>
        public EventHandler<T> Handler
        {
            get
            {
                return EventHandlerImplementation;
            }
        }

        /// <summary>
        /// Waits for the event to occur with a default time before notifying a warning.
        /// </summary>
        public void Wait()
        {
            Wait(TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// Waits for the event to occur with a custom timeout.
        /// </summary>
        /// <param name="timeLimit">The timeout.</param>
        public void Wait(TimeSpan timeLimit)
        {
            // timeLimit must exceed the 100 ms warn limit, because the second wait lasts timeLimit
            // minus that limit.
            Parameter.Requires(timeLimit > DefaultWarnTimeLimit);
            Wait(timeLimit, DefaultWarnTimeLimit);
        }

        /// <summary>
        /// Waits for the event to occur with a custom timeout and warning time.
        /// </summary>
        /// <param name="timeLimit">The timeout.</param>
        /// <param name="warnTimeLimit">The time before the wait should have triggered a warning.</param>
        public void Wait(TimeSpan timeLimit, TimeSpan warnTimeLimit)
        {
            Log.Debug("Wait begin");
            
            // Each successful wait consumes one event, so n raised events satisfy n Wait calls, in
            // the order they were raised.
            if (semaphore.WaitOne(warnTimeLimit, false))
            {
                lock (syncRoot)
                {
                    receivedEventArgs = eventArgsQueue.Dequeue();
                    receivedSender = senderQueue.Dequeue();
                }
                return;
            }
            else
            {
                Log.Warn("Wait operation exceeded warn time limit {0} ms.", warnTimeLimit.TotalMilliseconds);
                // The second wait covers the rest: one minute with a 100 ms warn limit waits up to
                // 59.9 s more.
                if (!semaphore.WaitOne(timeLimit - warnTimeLimit, false))
                {
                    throw new EventAsserterException("Timeout while waiting for event.");
                }
                lock (syncRoot)
                {
                    receivedEventArgs = eventArgsQueue.Dequeue();
                    receivedSender = senderQueue.Dequeue();
                }
            }

            Log.Debug("Wait end");
        }      
        
        /// <summary>
        /// Check if an event not has occured for a duration.
        /// </summary>
        /// <param name="time">The duration.</param>
        public void NotExpected(TimeSpan time)
        {
            Log.Debug("NotExpected begin");

            // A success here consumes one event, so that event is no longer available to a later
            // Wait.
            if (semaphore.WaitOne(time, false))
            {
                throw new EventAsserterException("A non expected event revived.");
            }

            Log.Debug("NotExpected end");
        }

        /// <summary>
        /// Releases all resources used by this <see cref="EventAsserter{T}"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Provides a event handler.
        /// </summary>
        /// <param name="sender">The object that has raised the event.</param>
        /// <param name="e">The EventArgs associated with the event.</param>
        protected void EventHandlerImplementation(object sender, T e)
        {
            if (!IsExpectingEvent)
            {
                // Thrown on the thread that raises the event, not in the waiting test.
                throw new EventAsserterException("Received event when not expecting one."); ;
            }

            Log.Debug("Event received");
            // Enqueue before Release, so a woken waiter always finds an item to dequeue.
            lock (syncRoot)
            {
                eventArgsQueue.Enqueue(e);
                senderQueue.Enqueue(sender);
            }
            semaphore.Release();
        }

        void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    // Once closed, a later Wait or a late event throws ObjectDisposedException
                    // from the semaphore.
                    semaphore.Close();
                }

                isDisposed = true;
            }
        }

        /// <summary>
        /// Exception that occuring when the asserter fails to handle events properly.
        /// </summary>
        [Serializable]
        private class EventAsserterException : Exception
        {
            public EventAsserterException(string message)
                : base(message)
            {
            }

            /// <summary>
            /// Serialization constructor for the [Serializable] exception.
            /// </summary>
            protected EventAsserterException(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }
        }
    }
}

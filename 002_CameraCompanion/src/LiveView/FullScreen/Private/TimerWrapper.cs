using System;
using System.Threading;
using Telvonex.Core.Contracts;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// Adapts System.Threading.Timer to ITimer. Ticks run on thread pool threads, so handlers must
    /// not touch UI state directly.
    /// </summary>
    internal class TimerWrapper : ITimer
    {
        private readonly Timer timer;
        private bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimerWrapper"/> class.
        /// </summary>
        public TimerWrapper()
        {
            // Created stopped. Without a due time the callback does not fire until StartTimer is
            // called.
            timer = new Timer(TimerTick);
        }

        /// <summary>
        /// Occurs when the timer elapses.
        /// </summary>
        public event EventHandler<EventArgs> Tick;

        /// <summary>
        /// Gets or sets the timer interval.
        /// </summary>
        public TimeSpan Interval { get; set; }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        public void StartTimer()
        {
            ThrowIfDisposed();
            // Interval is read only here, so changing it later takes effect on the next StartTimer
            // call. The first tick comes after one Interval and then every Interval after that.
            timer.Change(Interval, Interval);
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void StopTimer()
        {
            ThrowIfDisposed();
            // An infinite due time and period stop the timer without disposing it, so StartTimer
            // can resume it.
            timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing or resetting resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called when Tick is raised.
        /// </summary>
        /// <param name="e">An object that contains the event data.</param>
        protected virtual void OnTick(EventArgs e)
        {
            RaiseEvent(Tick, e);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged
        /// resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    DisposeManagedResources();
                }
                // Set even when not disposing, so later StartTimer or StopTimer calls throw
                // ObjectDisposedException.
                isDisposed = true;
            }
        }

        /// <summary>
        /// Raises the specified event handler.
        /// </summary>
        /// <typeparam name="T">The event args.</typeparam>
        /// <param name="handler">The handler.</param>
        /// <param name="e">The eventargs.</param>
        private void RaiseEvent<T>(EventHandler<T> handler, T e)
            where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// A callback already queued can still raise Tick shortly after StopTimer or Dispose.
        /// </summary>
        private void TimerTick(object state)
        {
            OnTick(EventArgs.Empty);
        }

        private void DisposeManagedResources()
        {
            timer.Dispose();
        }

        private void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }
    }
}

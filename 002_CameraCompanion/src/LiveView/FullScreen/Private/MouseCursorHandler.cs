using System;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.UI;
using Telvonex.UI.UIDispatcher;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// One instance is shared, so start and stop calls from every full screen window act on the
    /// same timer.
    /// </summary>
    [SingleInstance]
    internal class MouseCursorHandler : IMouseCursorHandler
    {
        private readonly ITimeSource timeSource;
        private readonly IDispatcherService dispatcherService;
        private readonly Func<ITimer> timerProvider;
        private readonly TimeSpan timeoutToHide = TimeSpan.FromSeconds(5);

        private DateTime lastMouseMove;
        private ITimer timer;
        private bool isStarted;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseCursorHandler"/> class.
        /// </summary>
        /// <param name="timeSource">The time source.</param>
        /// <param name="dispatcherService">The dispatcher.</param>
        /// <param name="timerProvider">The timer provider.</param>
        public MouseCursorHandler(ITimeSource timeSource, IDispatcherService dispatcherService, Func<ITimer> timerProvider)
        {
            Parameter.RequiresNotNull(timeSource);
            Parameter.RequiresNotNull(dispatcherService);
            Parameter.RequiresNotNull(timerProvider);
            this.timeSource = timeSource;
            this.dispatcherService = dispatcherService;
            this.timerProvider = timerProvider;
        }

        /// <summary>
        /// Starts the hide cursor timer.
        /// </summary>
        public void StartHideCursorTimer()
        {
            // Repeated starts are ignored, so only one timer and one Tick subscription exist at a
            // time.
            if (!isStarted)
            {
                timer = timerProvider();
                timer.Tick += TimerTick;
                timer.Interval = timeoutToHide;
                timer.StartTimer();
                isStarted = true;
            }
        }

        /// <summary>
        /// Stops the hide cursor timer.
        /// </summary>
        public void StopHideCursorTimer()
        {
            if (isStarted)
            {
                // Unsubscribing first keeps a late tick from hiding the cursor after the handler
                // has stopped.
                timer.Tick -= TimerTick;
                timer.StopTimer();
                timer.Dispose();
                timer = null;
                isStarted = false;
            }
            // Runs even when the timer was not started, so stopping always restores the cursor.
            ShowMouseCursor();
        }

        /// <summary>
        /// Shows the mouse cursor.
        /// </summary>
        public void ShowMouseCursor()
        {
            lastMouseMove = timeSource.GetLocalTime();
            // Mouse.OverrideCursor belongs to the UI thread, so the change is posted through the
            // dispatcher rather than set from the caller's thread.
            dispatcherService.BeginDispatchOnUIThread(() => Mouse.OverrideCursor = null);
        }

        /// <summary>
        /// Determines whether the timer is active or not.
        /// </summary>
        /// <returns>
        /// True if the timer is active; otherwise false.
        /// </returns>
        public bool IsTimerActive()
        {
            return timer != null;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // The timer ticks every five seconds whatever the mouse does. The cursor hides on the
            // first tick that comes at least five seconds after the last move. A move just after a
            // tick therefore leaves the cursor visible for almost ten seconds.
            if (timeSource.GetLocalTime() - lastMouseMove >= timeoutToHide)
            {
                dispatcherService.BeginDispatchOnUIThread(() => Mouse.OverrideCursor = Cursors.None);
            }
        }
    }
}

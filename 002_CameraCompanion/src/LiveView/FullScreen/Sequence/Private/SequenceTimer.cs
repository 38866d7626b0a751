/*
 * Switches sequence items on a timer. Start creates a timer from the provider, with an interval
 * read once from the duration setting. Stop unsubscribes from the timer, stops it and disposes it.
 * Each tick is sent to the UI thread before the switch action runs. A null timer field marks the
 * stopped state, so a repeated Start or Stop does nothing.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.LiveView.FullScreen.Private;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    /// <summary>
    /// Runs the action it is given on the UI thread each item duration of the sequence setting (seconds), from start to stop.
    /// </summary>
    internal class SequenceTimer : ISequenceTimer
    {
        private readonly Action switchItem;
        private readonly ISequenceItemDurationSetting itemDurationSetting;
        private readonly Func<ITimer> timerProvider;
        private readonly IDispatcherService dispatcherService;
        private ITimer timer;

        public SequenceTimer(Action switchItem, ISequenceItemDurationSetting itemDurationSetting, Func<ITimer> timerProvider, IDispatcherService dispatcherService)
        {
            Parameter.RequiresNotNull(switchItem, "switchItem");
            this.switchItem = switchItem;
            this.itemDurationSetting = itemDurationSetting;
            this.timerProvider = timerProvider;
            this.dispatcherService = dispatcherService;
        }

        public void Start()
        {
            // A second Start keeps the running timer, so a changed duration setting only takes
            // effect after Stop and Start.
            if (timer != null)
            {
                return;
            }

            timer = timerProvider();
            timer.Interval = TimeSpan.FromSeconds(itemDurationSetting.Value);
            timer.Tick += TimerTick;
            timer.StartTimer();
        }

        public void Stop()
        {
            if (timer == null)
            {
                return;
            }

            timer.Tick -= TimerTick;
            timer.StopTimer();
            timer.Dispose();
            timer = null;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // A tick queued on the UI thread before Stop still runs here, and this check keeps
                // it from switching the item after stopping.
                if (timer != null)
                {
                    switchItem();
                }
            });
        }
    }
}

using System;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    /// <summary>
    /// A timer that ticks each interval once started.
    /// </summary>
    internal interface ITimer : IDisposable
    {
        event EventHandler<EventArgs> Tick;

        TimeSpan Interval { get; set; }

        void StartTimer();

        void StopTimer();
    }
}

using System;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;

namespace CameraCompanion.Recordings.Playback.Private
{
    /// <summary>
    /// The playback clock: the position in time (UTC) that the recordings of all cameras are played at. It is moved (a
    /// jump: the schedules start the recordings at the new position) or, while the main video plays, follows the main
    /// video's position (a continuation: recordings that the position reaches start, those it leaves stop). After a jump
    /// the main video's positions are taken again only once its playback has started from the new position.
    /// </summary>
    [SingleInstance]
    internal class ClockService : IClockService
    {
        private readonly object syncRoot = new object();
        private DateTime position;
        private bool isAcceptingTickUpdates;

        public event EventHandler<TickEventArgs> Tick;

        public DateTime Position
        {
            get
            {
                lock (syncRoot)
                {
                    return position;
                }
            }
        }

        public void MoveToPosition(DateTime newPosition)
        {
            lock (syncRoot)
            {
                position = newPosition;
                isAcceptingTickUpdates = false;
            }

            Log.Debug("Clock moved to {0:yyyy-MM-dd HH:mm:ss.fff}", newPosition);
            OnTick(new TickEventArgs(newPosition));
        }

        public void UpdateTick(DateTime updatedPosition)
        {
            lock (syncRoot)
            {
                if (!isAcceptingTickUpdates)
                {
                    return;
                }

                position = updatedPosition;
            }

            OnTick(new TickEventArgs(updatedPosition, true));
        }

        public void StartAcceptTickUpdates()
        {
            lock (syncRoot)
            {
                isAcceptingTickUpdates = true;
            }
        }

        protected virtual void OnTick(TickEventArgs e)
        {
            var handler = Tick;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}

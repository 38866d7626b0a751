using System;

namespace CameraCompanion.Recordings.Playback
{
    public class TickEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="TickEventArgs"/>.
        /// </summary>
        /// <param name="position">The current position.</param>
        public TickEventArgs(DateTime position, bool isContinuation = false)
        {
            Position = position;
            IsContinuation = isContinuation;
        }

        /// <summary>
        /// The current position.
        /// </summary>
        public DateTime Position { get; private set; }

        /// <summary>
        /// False unless the creator passes true. TimelineService's own preview ticks always take
        /// this default.
        /// </summary>
        public bool IsContinuation { get; private set; }
    }
}

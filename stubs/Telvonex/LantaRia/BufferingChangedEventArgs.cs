// Stand-in for the maker's library LantaRia (DirectShow video element): whether the video graph waits for data.
using System;

namespace LantaRia
{
    public class BufferingChangedEventArgs : EventArgs
    {
        public BufferingChangedEventArgs(bool isBuffering)
        {
            this.IsBuffering = isBuffering;
        }

        public bool IsBuffering { get; }
    }
}

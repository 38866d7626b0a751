// Stand-in for the maker's library LantaRia (DirectShow video element): the new state of the video graph.
using System;

namespace LantaRia
{
    public class GraphStateChangedEventArgs : EventArgs
    {
        public GraphStateChangedEventArgs(VideoPlayerState state)
        {
            this.State = state;
        }

        public VideoPlayerState State { get; }
    }
}

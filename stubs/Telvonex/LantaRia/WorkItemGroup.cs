// Stand-in for the maker's library LantaRia (DirectShow video element): how AsyncDispatcher queues a work item.
using System;

namespace LantaRia
{
    [Flags]
    public enum WorkItemGroup
    {
        // Queued and run in order.
        Undefined = 0,

        // Replaces the items of the same group that still wait in the queue.
        Exclusive = 1,

        // A change of the playback position.
        Position = 2,

        // Dropped when other items still wait in the queue.
        Ignorable = 4,
    }
}

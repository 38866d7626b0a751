// Stand-in for one network device: the live video streams it is sending.
using System.Threading;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        private int liveStreamCount;

        /// <summary>The number of live video streams the camera is sending now (one per client connection).</summary>
        public int LiveStreamCount => Volatile.Read(ref liveStreamCount);

        internal void LiveStreamStarted()
        {
            Interlocked.Increment(ref liveStreamCount);
        }

        internal void LiveStreamEnded()
        {
            Interlocked.Decrement(ref liveStreamCount);
        }
    }
}

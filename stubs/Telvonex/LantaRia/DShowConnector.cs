// Stand-in for the maker's library LantaRia (DirectShow video element): the native renderer's graph connector.
namespace LantaRia
{
    public unsafe struct DShowConnector
    {
        // Null in the stand-in: it renders no frames.
        public BackBuffer* pBackBuffer;

        // What the renderer was given: its graph state, position (ticks), rate and volume.
        public int state;
        public long position;
        public double rate;
        public int volume;
    }
}

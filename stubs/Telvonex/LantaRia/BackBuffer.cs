// Stand-in for the maker's library LantaRia (DirectShow video element): the native renderer's frame buffer (opaque).
namespace LantaRia
{
    public struct BackBuffer
    {
    }
}

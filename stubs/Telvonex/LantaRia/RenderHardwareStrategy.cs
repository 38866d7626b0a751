// Stand-in for the maker's library LantaRia (DirectShow video element): how the element picks the graphics adapter it renders on.
namespace LantaRia
{
    // Its callers only pass the value on, so no member is named here.
    public enum RenderHardwareStrategy
    {
    }
}

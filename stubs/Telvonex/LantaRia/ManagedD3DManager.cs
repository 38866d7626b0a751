// Stand-in for the maker's library LantaRia (DirectShow video element): the Direct3D9 adapter manager (unused by the stand-in renderer).
namespace LantaRia
{
    public class ManagedD3DManager
    {
    }
}

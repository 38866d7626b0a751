/*
 * Camera mount positions; each selects different pan/tilt mapping and limits.
 */
namespace Telvonex.Dewarp
{
    public enum TiltOrientation
    {
        NotApplicable = 0, 
        Ceiling, 
        Desk, 
        Wall
    }
}

/*
 * Names the commands that can steer a dewarped view: zoom in or out, move in four directions, and
 * reset zoom.
 */
namespace Telvonex.Dewarp
{
    public enum DewarpAction
    {
        Unknown,
        ZoomIn,
        ZoomOut,
        Left,
        Right,
        Up,
        Down,
        ResetZoom
    }
}

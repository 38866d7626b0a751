// Stand-in for the maker's library Telvonex.Vapix: a direction to move a PTZ head one step in.
namespace Telvonex.Vapix.Ptz
{
    public enum PtzDirection
    {
        Up,
        Down,
        Left,
        Right
    }
}

/*
 * A CameraStatusBase subclass with no members, distinguished from other statuses only by type.
 */
namespace CameraCompanion.Components.Status
{
    public class PlayingStatus : CameraStatusBase
    {
    }
}

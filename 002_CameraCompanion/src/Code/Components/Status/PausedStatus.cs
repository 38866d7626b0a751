/*
 * A marker status type that inherits everything from CameraStatusBase and adds no members.
 */
namespace CameraCompanion.Components.Status
{
    public class PausedStatus : CameraStatusBase
    {
    }
}

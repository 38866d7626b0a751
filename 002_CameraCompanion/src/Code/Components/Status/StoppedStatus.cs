/*
 * A marker status with no members of its own, distinguished only by its type.
 */
namespace CameraCompanion.Components.Status
{
    public class StoppedStatus : CameraStatusBase
    {
    }
}

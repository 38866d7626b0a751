/*
 * A marker status that adds nothing to CameraStatusBase; only its type distinguishes it.
 */
namespace CameraCompanion.Components.Status
{
    public class EmptyStatus : CameraStatusBase
    {
    }
}

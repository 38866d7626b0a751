/*
 * A CameraStatusBase subclass with no members; callers tell it apart by type.
 */
namespace CameraCompanion.Components.Status
{
    public class NoContactStatus : CameraStatusBase
    {
    }
}

/*
 * An empty CameraStatusBase subclass; its runtime type is the only information it carries.
 */
namespace CameraCompanion.Components.Status
{
    public class NoStreamingAllowedStatus : CameraStatusBase
    {
    }
}

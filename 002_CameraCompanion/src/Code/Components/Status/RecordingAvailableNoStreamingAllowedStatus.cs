/*
 * An empty marker subclass of CameraStatusBase; only its type differs from its siblings.
 */
namespace CameraCompanion.Components.Status
{
    public class RecordingAvailableNoStreamingAllowedStatus : CameraStatusBase
    {
    }
}

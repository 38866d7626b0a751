/*
 * A marker subclass of CameraStatusBase that carries no state or behavior of its own.
 */
namespace CameraCompanion.Components.Status
{
    public class NoRecordingAvailableStatus : CameraStatusBase
    {
    }
}

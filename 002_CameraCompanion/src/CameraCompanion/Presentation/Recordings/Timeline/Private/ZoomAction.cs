/*
 * Direction of a timeline zoom step: in or out.
 */
namespace CameraCompanion.Recordings.Timeline.Private
{
    internal enum ZoomAction
    {
        ZoomIn,
        ZoomOut,
    }
}

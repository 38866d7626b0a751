/*
 * Names the two motion detection applications, Vmd2 and Vmd3.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private;

internal enum VmdApplication
{
    Vmd2,
    Vmd3
}

/*
 * Constant names for the VMD 2 and VMD 3 applications.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal class VmdApplicationNames
    {
        public const string Vmd2Name = "VideoMotionDetection";
        public const string Vmd3Name = "VMD3";
    }
}

/*
 * Holds one motion detection setup, fixed at construction: include and exclude windows in camera
 * coordinates plus a sensitivity level. An empty exclude window means no exclude area.
 */
using System.Drawing;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal class Vmd1Configuration : IVmdConfiguration
    {
        public Vmd1Configuration(Rectangle include, Rectangle exclude, MotionDetectionSensitivity sensitivity)
        {
            IncludeWindow = include;
            ExcludeWindow = exclude;
            Sensitivity = sensitivity;
        }

        public Rectangle IncludeWindow { get; private set; }
        public Rectangle ExcludeWindow { get; private set; }
        public MotionDetectionSensitivity Sensitivity { get; private set; }
    }
}

/*
 * Pairs a VAPIX camera with its Vmd3 configuration so both travel together as one read-only object
 * after construction.
 */
using CameraCompanion.Cameras;
using Telvonex.Vapix;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

namespace CameraCompanion.Recordings.MotionDetection.Vmd3
{
    internal class Vmd3Data
    {
        public Vmd3Data(VapixCamera camera, Vmd3Configuration configuration)
        {
            Camera = camera;
            Configuration = configuration;
        }

        public VapixCamera Camera { get; private set; }

        public Vmd3Configuration Configuration { get; private set; }
    }
}

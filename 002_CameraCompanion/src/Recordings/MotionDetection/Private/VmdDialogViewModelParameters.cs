/*
 * Carries a camera and its current motion configuration into the view-model factory that builds
 * VmdDialogViewModel. The constructor rejects null for either value, and only the constructor sets
 * the two properties.
 */
using CameraCompanion.Cameras;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
    internal class VmdDialogViewModelParameters
    {
        public VmdDialogViewModelParameters(Camera camera, IVmdConfiguration vmdConfiguration)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(vmdConfiguration, nameof(vmdConfiguration));

            Camera = camera;
            VmdConfiguration = vmdConfiguration;
        }

        public Camera Camera { get; private set; }
        public IVmdConfiguration VmdConfiguration { get; private set; }
    }
}

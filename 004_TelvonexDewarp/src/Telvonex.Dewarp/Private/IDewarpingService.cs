/*
 * Contract for a stateful dewarping service. It is initialized with a transform, reports whether
 * that has happened, holds pan, tilt and field of view that are set together, and takes lens
 * profile, mount orientation, effect level, frame rate and zoom reset.
 */
namespace Telvonex.Dewarp.Private
{
    using System.Windows.Media.Media3D;

    internal interface IDewarpingService
    {
        double Pan { get; }
        double Tilt { get; }
        double FieldOfView { get; }
        bool IsDewarpEnabled { get; set; }

        double OutputFrameRate { get; set; }

        bool IsInitialized { get; }

        void Initialize(ValleRa.IDewarpingTransform newDewarpingTransform);

        void SetPTZPosition(double pan, double tilt, double fieldOfView);

        void SetLensProfile(Vector3D lensProfile, int nativeImageHeight);

        void SetTiltOrientation(TiltOrientation tiltOrientation);

        void SetEffectLevel(double level);

        void ResetZoom();
    }
}

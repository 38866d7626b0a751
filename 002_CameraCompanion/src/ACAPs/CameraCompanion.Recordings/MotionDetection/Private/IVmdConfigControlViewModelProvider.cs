/*
 * Turns an IVmdConfiguration into the IVmdConfigControlViewModel used to edit it.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private;

internal interface IVmdConfigControlViewModelProvider
{
    IVmdConfigControlViewModel Provide(IVmdConfiguration vmdConfiguration);
}

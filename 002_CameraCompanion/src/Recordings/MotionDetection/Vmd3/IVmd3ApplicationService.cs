namespace CameraCompanion.Recordings.MotionDetection.Vmd3
{
    /// <summary>
    /// The Video Motion Detection 3 camera application (ACAP): installed, started (on all the camera's sources), stopped and
    /// removed on a camera.
    /// </summary>
    public interface IVmd3ApplicationService : ICameraApplicationService
    {
    }
}

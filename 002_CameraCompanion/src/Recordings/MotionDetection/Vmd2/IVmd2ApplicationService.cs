namespace CameraCompanion.Recordings.MotionDetection.Vmd2
{
    /// <summary>
    /// The Video Motion Detection 2 camera application (ACAP): installed, started, stopped and removed on a camera.
    /// </summary>
    public interface IVmd2ApplicationService : ICameraApplicationService
    {
    }
}

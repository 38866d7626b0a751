namespace CameraCompanion.Recordings.MotionDetection.Private
{
    /// <summary>
    /// A motion detection configuration of one of the VMD applications (VMD 1, 2 or 3).
    /// </summary>
    internal interface IVmdConfiguration
    {
    }
}

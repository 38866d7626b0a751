namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    /// <summary>
    /// Stops the camera's recordings, then removes it.
    /// </summary>
    internal interface IRecordingsStopper : IRemoveCameraOperation
    {
    }
}

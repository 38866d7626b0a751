namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    /// <summary>
    /// Removes the camera's recordings from its network share and the share from the camera, then removes it.
    /// </summary>
    internal interface IRecordingsRemover : IRemoveCameraOperation
    {
    }
}

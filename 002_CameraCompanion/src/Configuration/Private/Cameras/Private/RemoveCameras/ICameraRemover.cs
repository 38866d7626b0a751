namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    /// <summary>
    /// Removes the camera from the site's camera list.
    /// </summary>
    internal interface ICameraRemover : IRemoveCameraOperation
    {
    }
}

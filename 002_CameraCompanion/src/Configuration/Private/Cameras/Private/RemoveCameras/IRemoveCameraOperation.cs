namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Threading;
    using System.Threading.Tasks;

    using CameraCompanion.Cameras;

    /// <summary>
    /// One step of removing a camera from the site; the steps wrap each other, the innermost removes the camera.
    /// </summary>
    internal interface IRemoveCameraOperation
    {
        Task<bool> RemoveAsync(Camera cameraToRemove, CancellationToken ct);
    }
}

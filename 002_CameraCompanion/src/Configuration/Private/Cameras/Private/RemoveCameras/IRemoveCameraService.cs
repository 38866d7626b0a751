namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Threading;
    using System.Threading.Tasks;

    using CameraCompanion.Cameras;

    /// <summary>
    /// Removes a camera from the current site with the chosen options and synchronizes the site.
    /// </summary>
    internal interface IRemoveCameraService
    {
        Task<bool> RemoveCameraAsync(Camera cameraToRemove, RemoveCameraOptions removeCameraOptions, CancellationToken ct);
    }
}

/*
 * Declares two ways to add cameras: a plain call, and an awaitable one that also updates the
 * internet site.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras
{
    public interface IAddCameraService
    {
        void AddCameras(IEnumerable<AddableCamera> cameras);

        Task AddCamerasAndUpdateInternetSiteAsync(IEnumerable<AddableCamera> cameras);
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras
{
    public interface IAddCameraService
    {
        Task AddCamerasAndUpdateInternetSiteAsync(IEnumerable<AddableCamera> cameras);
    }
}

/*
 * Declares how resolutions are fetched asynchronously, either for a device plus a video source
 * index or for one camera. It also declares how cached results are dropped for one camera, for a
 * set of cameras, or for all but some.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    public interface IResolutionsService
    {
        Task<IEnumerable<Resolution>> GetResolutionsAsync(VapixDevice device, int videoSourceIndex,
            CancellationToken ct);

        Task<IEnumerable<Resolution>> GetResolutionsAsync(VapixCamera vapixCamera, CancellationToken ct);

        void ClearCacheExcept(IEnumerable<Camera> exceptions = null);
        void ClearCache(Camera camera);
        void ClearCache(IEnumerable<Camera> cameras);
    }
}

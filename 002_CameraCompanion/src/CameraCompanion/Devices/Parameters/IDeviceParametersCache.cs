/*
 * Gives a camera's cached parameters by id; one method refreshes them first and alone takes
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Parameters
{
    public interface IDeviceParametersCache
    {
        Task<CachedParameters> GetRefreshedParametersAsync(CameraId cameraId, CancellationToken ct);

        Task<CachedParameters> GetParametersAsync(CameraId cameraId);
    }
}

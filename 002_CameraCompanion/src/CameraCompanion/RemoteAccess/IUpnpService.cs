/*
 * UPnP checks and control for a camera: whether UPnP is enabled, whether the camera is
 * UPnP-connected, and disabling UPnP, each returning a bool.
 */
namespace CameraCompanion.RemoteAccess
{
    using CameraCompanion.Cameras;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IUpnpService
    {
        Task<bool> IsUpnpEnabledAsync(Camera camera, CancellationToken ct);

        Task<bool> IsCameraUpnpConnectedAsync(Camera camera, CancellationToken ct);

        Task<bool> DisableUpnpAsync(Camera camera, CancellationToken ct);
    }
}

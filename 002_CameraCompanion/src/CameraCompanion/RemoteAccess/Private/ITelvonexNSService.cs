/*
 * Enables, disables and checks, for a Camera, the feature this service is named for. It has the
 * same three-call shape as the gateway service. The optional token defaults to one that cannot be
 * cancelled.
 */
namespace CameraCompanion.RemoteAccess.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Cameras;

    internal interface ITelvonexNSService
    {
        Task EnableTelvonexNSAsync(Camera camera, CancellationToken ct = default(CancellationToken));
        Task DisableTelvonexNSAsync(Camera camera, CancellationToken ct = default(CancellationToken));
        Task<bool> IsTelvonexNSEnabledAsync(Camera camera, CancellationToken ct = default(CancellationToken));
    }
}

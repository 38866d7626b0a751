/*
 * Turns NAT traversal on or off for a Camera and reports whether it is enabled. Every call is
 * asynchronous. When no token is passed, default(CancellationToken) is used, and that token can
 * never be cancelled.
 */
namespace CameraCompanion.RemoteAccess.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Cameras;

    internal interface IGatewayService
    {
        Task EnableNATTraversalAsync(Camera camera, CancellationToken cancellationToken = default(CancellationToken));
        Task DisableNATTraversalAsync(Camera camera, CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> IsNATEnabledAsync(Camera camera, CancellationToken cancellationToken = default(CancellationToken));
    }
}

/*
 * Upgrades the remote access ACAP across a set of cameras and reports one overall
 * RemoteAccessUpgradeResult.
 */
namespace CameraCompanion.RemoteAccess
{
    using CameraCompanion.Cameras;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IRemoteAccessUpgradeService
    {
        Task<RemoteAccessUpgradeResult> UpgradeRemoteAccessAcapAsync(IEnumerable<Camera> cameras, CancellationToken ct);
    }
}

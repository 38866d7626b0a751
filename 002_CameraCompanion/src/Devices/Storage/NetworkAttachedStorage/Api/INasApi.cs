using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    /// <summary>
    /// The web interface of one make of NAS: log in, its shares, users with quotas, volumes and the settings the cameras need.
    /// </summary>
    public interface INasApi
    {
        /// <summary>Whether the host answers as this make of NAS.</summary>
        Task<bool> VerifyAsync(string host, CancellationToken ct);

        /// <summary>Logs in as the administrator; a <see cref="NasAuthenticationException"/> when the NAS refuses.</summary>
        Task<NasDeviceToken> GetNasDeviceTokenAsync(string host, NetworkCredential credentials, CancellationToken ct);

        Task<ShareInfo> GetShareInfoAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct);

        Task<IEnumerable<NasUser>> ListUsersAsync(NasDeviceToken nasDeviceToken, CancellationToken ct);

        Task AddUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<NewNasUser> users, CancellationToken ct);

        Task ModifyUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<NewNasUser> users, CancellationToken ct);

        Task DeleteUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<string> userNames, CancellationToken ct);

        Task<bool> DeleteDirectoryAsync(NasDeviceToken nasDeviceToken, string shareName, string directoryPath, CancellationToken ct);

        Task<bool> ChangePasswordAsync(NasDeviceToken nasDeviceToken, string userName, string password, CancellationToken ct);

        Task<IEnumerable<VolumeInfo>> ListVolumesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct);

        Task<bool> IsQuotaEnabledAsync(NasDeviceToken nasDeviceToken, CancellationToken ct);

        Task<bool> EnableQuotaAsync(NasDeviceToken nasDeviceToken, int defaultSizeMB, CancellationToken ct);

        Task<bool> DisableRecycleBinAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct);

        Task<bool> DisableServicesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct);
    }

    /// <summary>The web interface of a QNAP NAS.</summary>
    public interface IQnapNasApi : INasApi
    {
    }

    /// <summary>The web interface of a Buffalo NAS.</summary>
    public interface IBuffaloNasApi : INasApi
    {
    }

    /// <summary>
    /// Finds which make of NAS a host is, and keeps what it found.
    /// </summary>
    public interface INasApiSelector
    {
        /// <summary>The NAS interface found for the host before; null when none was.</summary>
        INasApi GetNasApiFromCache(string host);

        /// <summary>The NAS interface the host answers to; null when it answers to none.</summary>
        Task<INasApi> GetNasApiAsync(string host, CancellationToken ct);
    }
}

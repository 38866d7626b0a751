using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage
{
    /// <summary>
    /// Configures a NAS the program knows (QNAP, Buffalo) for the cameras: a user of its own for each camera, with read and
    /// write access to the share and a quota that shares the volume among them.
    /// </summary>
    public interface INasService
    {
        /// <summary>Whether the host is a NAS the program can configure.</summary>
        Task<bool> IsAutoConfigurableNasAsync(string host, CancellationToken ct);

        /// <summary>Whether the host was found to be a NAS the program can configure (without asking it).</summary>
        bool IsAutoConfigurableNasFromCache(string host);

        /// <summary>Whether the NAS at the host lets the administrator in.</summary>
        Task<NasCommunicationResult> ValidateCredentialsAsync(NetworkCredential adminCredentials, string host, CancellationToken ct);

        /// <summary>Reads the NAS and decides each camera's user and quota on the share.</summary>
        Task<NasConfiguration> BuildNasConfigurationAsync(string host, NetworkCredential adminCredentials, string shareName,
            IEnumerable<CameraNasInfo> cameras, CancellationToken ct);

        /// <summary>Makes the users on the NAS, with their quotas and access to the share.</summary>
        Task<ConfigureNasResult> ConfigureNasAsync(NasConfiguration nasConfiguration, CancellationToken ct);

        /// <summary>Removes the camera's user from the NAS (the camera's credentials are the administrator's).</summary>
        Task DeleteCameraFromNasAsync(CameraNasInfo camera, CancellationToken ct);
    }
}

using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp
{
    /// <summary>
    /// The NTP server of all the site's cameras.
    /// </summary>
    internal interface INtpService
    {
        Task<NtpSettings> GetNtpSettingsAsync(CancellationToken ct);

        Task<NtpOperationResult> SetDefaultNtpServerAsync(CancellationToken ct);

        Task<NtpOperationResult> SetCustomNtpServerAsync(string address, CancellationToken ct);
    }
}

using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp
{
    /// <summary>
    /// The NTP server of one device.
    /// </summary>
    public interface IDeviceNtpService
    {
        /// <summary>
        /// The device's NTP settings; a device that cannot be reached counts as not configured.
        /// </summary>
        Task<DeviceNtpConfig> GetNtpSettingsAsync(VapixDevice device, CancellationToken ct);

        /// <summary>
        /// Makes the device take its time from the NTP server at the address; false when the device refused or could not
        /// be reached.
        /// </summary>
        Task<bool> SetNtpServerAsync(VapixDevice device, string address, CancellationToken ct);
    }
}

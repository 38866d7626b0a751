/*
 * Declares two cancellable checks of whether a device at a connection answers when the given
 * credentials are used; DeviceConnectivityService implements the first by calling the second.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection
{
    public interface IDeviceConnectivityService
    {
        Task<bool> TryContactDeviceAsync(DeviceConnectionInfo deviceConnection, NetworkCredential credentials, CancellationToken ct);

        Task<bool> CheckConnectivityAsync(DeviceConnectionInfo deviceConnection, NetworkCredential credentials, CancellationToken ct);
    }
}

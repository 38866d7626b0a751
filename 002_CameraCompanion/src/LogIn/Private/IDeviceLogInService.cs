/*
 * Tries a password against one device, in a direct and a remote variant, returning a device
 * result; both take a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.LogIn.Private
{
    public interface IDeviceLogInService
    {
        Task<DeviceLogInResult> TryLogInAsync(DeviceConnectionInfo connectionInfo, string password, CancellationToken ct);

        Task<DeviceLogInResult> TryRemoteLogInAsync(DeviceConnectionInfo deviceConnection, string password, CancellationToken ct);
    }
}

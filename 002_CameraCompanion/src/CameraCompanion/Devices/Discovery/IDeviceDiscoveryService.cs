using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Discovery
{
    public interface IDeviceDiscoveryService
    {
        /// <summary>
        /// Searches the network for cameras until <paramref name="ct"/> is canceled and reports each one whose address the discovery filter allows.
        /// </summary>
        Task GetDeviceAddressesAsync(Action<DeviceConnectionInfo> reportDeviceAction, CancellationToken ct);

        /// <summary>
        /// Searches the network for cameras until <paramref name="ct"/> is canceled and reports each one, whatever its address.
        /// </summary>
        Task GetDevicesUnfilteredAsync(Action<DeviceConnectionInfo> reportDeviceAction, CancellationToken ct);

        bool IsStaticNetworkInterfaceAvailable();
    }
}

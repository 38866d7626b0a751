/*
 * Turns SSDP search results into device connection info made of a serial number, a host and a
 * port. The two public searches share one private search and differ only in the host test: one
 * uses the address range filter and the other accepts every host. For each device found, the
 * address is first resolved against its description address and the host is then checked, and only
 * then is the device reported. A device that fails either step is logged and dropped without an
 * exception. A separate check tells whether an active IPv4 interface has DHCP turned off.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery.SimpleServiceDiscovery;

namespace CameraCompanion.Devices.Discovery.Private
{
    /// <summary>
    /// Finds the maker's devices on the network through the SSDP search client: the search asks for the maker's basic
    /// service only, and each device found is reported by its serial number and the address and port of its web page.
    /// </summary>
    internal class DeviceDiscoveryService : IDeviceDiscoveryService
    {
        private readonly ISearchClient searchClient;
        private readonly IAddressRangeFilter addressRangeFilter;

        public DeviceDiscoveryService(ISearchClient searchClient, IAddressRangeFilter addressRangeFilter)
        {
            this.searchClient = searchClient;
            this.addressRangeFilter = addressRangeFilter;
        }

        public Task GetDeviceAddressesAsync(Action<DeviceConnectionInfo> reportDeviceAction, CancellationToken ct)
        {
            return SearchAsync(reportDeviceAction, addressRangeFilter.IsAllowed, ct);
        }

        public Task GetDevicesUnfilteredAsync(Action<DeviceConnectionInfo> reportDeviceAction, CancellationToken ct)
        {
            return SearchAsync(reportDeviceAction, address => true, ct);
        }

        /// <summary>
        /// Gives true when at least one interface that is up, is neither loopback nor tunnel, and
        /// supports IPv4 has DHCP disabled. When no such interface exists, Any gives false.
        /// </summary>
        public bool IsStaticNetworkInterfaceAvailable()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up
                    && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                    && networkInterface.Supports(NetworkInterfaceComponent.IPv4))
                .Any(networkInterface => !networkInterface.GetIPProperties().GetIPv4Properties().IsDhcpEnabled);
        }

        private Task SearchAsync(Action<DeviceConnectionInfo> reportDeviceAction, Func<string, bool> isAllowed, CancellationToken ct)
        {
            return searchClient.SearchAsync(
                device =>
                {
                    Uri address;
                    // An absolute device address is used as it is, while a relative one takes its
                    // scheme, host and port from the description address. If no URI can be formed,
                    // the device is skipped.
                    if (!Uri.TryCreate(device.DeviceDescriptionAddress, device.Address, out address))
                    {
                        Log.Warn("Device {0} has an invalid address: {1}", device.SerialNumber, device.Address);
                        return;
                    }

                    // Only the host is checked; the port plays no part in the filter.
                    if (!isAllowed(address.Host))
                    {
                        Log.Info("Device {0} at {1} is outside the discovery address filter", device.SerialNumber, address.Host);
                        return;
                    }

                    // Uri.Port gives the scheme default, 80 for http, when the resolved address
                    // names no port.
                    reportDeviceAction(new DeviceConnectionInfo(device.SerialNumber, address.Host, address.Port));
                },
                SearchOption.TelvonexDevices,
                ct);
        }
    }
}

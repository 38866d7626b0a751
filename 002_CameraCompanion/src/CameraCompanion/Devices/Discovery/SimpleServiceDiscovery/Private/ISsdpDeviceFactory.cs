using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    internal interface ISsdpDeviceFactory
    {
        /// <summary>
        /// Builds an SsdpDevice from the location advertised in an SSDP response.
        /// </summary>
        Task<SsdpDevice> GetSsdpDeviceAsync(string location, CancellationToken ct);
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkShares;

namespace Services.Components.NetworkShares
{
    /// <summary>
    /// Finds the network storage devices on the network and lists the shares of a host.
    /// </summary>
    public interface INetworkShareDiscoveryService
    {
        /// <summary>Searches the network (SSDP) for a while and reports each storage device found, with the shares it lists to anyone.</summary>
        Task SearchAsync(Action<NetworkShareDevice> deviceDiscovered, CancellationToken ct);

        /// <summary>Lists the disk shares of the host with the user's credentials.</summary>
        Task<IEnumerable<string>> ListSharesAsync(string host, string userName, string password);
    }
}

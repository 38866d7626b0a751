// Stand-in for the maker's library Telvonex.Vapix: the network shares a device knows and the one it records to.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Shares
{
    public interface IShareClient
    {
        Task<IEnumerable<NetworkShare>> ListNetworkSharesAsync(VapixDevice device, CancellationToken ct);

        /// <summary>Adds the share and answers the id the device gave it.</summary>
        Task<string> AddNetworkShareAsync(VapixDevice device, string niceName, string address, string share, string userName, string password, CancellationToken ct);

        /// <summary>Changes the share and answers its id.</summary>
        Task<string> ModifyNetworkShareAsync(VapixDevice device, string shareId, string niceName, string address, string share, string userName, string password, CancellationToken ct);

        /// <summary>Makes the share the device's network share disk (the one bound before is unbound) and answers the disk id.</summary>
        Task<string> BindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct, bool autoMount = false);

        Task UnbindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct);

        /// <summary>The device tries the share: reaches its host, logs in and writes to it.</summary>
        Task<NetworkShareTestResult> TestNetworkStorageAsync(VapixDevice device, string niceName, string address, string share, string userName, string password, CancellationToken ct);
    }
}

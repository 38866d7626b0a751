/*
 * Writes a byte sequence to the given DNS address and asynchronously returns the bytes read back;
 * its signature matches ITcpTaskClient.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal interface IUdpTaskClient
    {
        Task<IEnumerable<byte>> WriteAndReadAsync(string dnsAddress, IEnumerable<byte> data, CancellationToken ct);
    }
}

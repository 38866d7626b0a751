/*
 * Disposable contract over a UDP client covering multicast group membership, multicast time to
 * live, asynchronous sends and receives.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace Common.Net
{
    public interface IUdpClientWrapper : IDisposable
    {
        EndPoint LocalEndPoint { get; }

        void Close();

        void DropMulticastGroup(IPAddress multicastAddress);

        void JoinMulticastGroup(IPAddress multicastAddress, IPAddress localAddress);

        void SetIPMulticastTimeToLive(int ipMulticastTimeToLive);

        Task<int> SendAsync(byte[] data, int numberOfBytes, IPEndPoint endpoint);

        /// <summary>
        /// Unlike SendAsync, Receive is synchronous and returns a UdpResponse instead of a Task.
        /// </summary>
        UdpResponse Receive();
    }
}

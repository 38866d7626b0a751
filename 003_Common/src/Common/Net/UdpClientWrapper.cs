using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Common.Net
{
    /// <summary>
    /// A UDP socket bound to the given local end point; the address may be shared with other sockets (SSDP listeners share port 1900).
    /// </summary>
    internal class UdpClientWrapper : IUdpClientWrapper
    {
        // Windows reports an ICMP "port unreachable" for an earlier datagram as an error of the next receive; this turns that off.
        private const int SioUdpConnectionReset = -1744830452;

        private readonly UdpClient udpClient;

        public UdpClientWrapper(EndPoint localEndPoint)
        {
            udpClient = new UdpClient(localEndPoint.AddressFamily);
            udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            if (OperatingSystem.IsWindows())
            {
                udpClient.Client.IOControl(SioUdpConnectionReset, new byte[] { 0, 0, 0, 0 }, null);
            }

            udpClient.Client.Bind(localEndPoint);
        }

        public EndPoint LocalEndPoint
        {
            get { return udpClient.Client.LocalEndPoint; }
        }

        public void Close()
        {
            udpClient.Close();
        }

        public void DropMulticastGroup(IPAddress multicastAddress)
        {
            udpClient.DropMulticastGroup(multicastAddress);
        }

        public void JoinMulticastGroup(IPAddress multicastAddress, IPAddress localAddress)
        {
            udpClient.JoinMulticastGroup(multicastAddress, localAddress);
        }

        public void SetIPMulticastTimeToLive(int ipMulticastTimeToLive)
        {
            udpClient.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, ipMulticastTimeToLive);
        }

        public Task<int> SendAsync(byte[] data, int numberOfBytes, IPEndPoint endpoint)
        {
            return udpClient.SendAsync(data, numberOfBytes, endpoint);
        }

        public UdpResponse Receive()
        {
            var remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
            var data = udpClient.Receive(ref remoteEndPoint);
            return new UdpResponse(data, remoteEndPoint);
        }

        public void Dispose()
        {
            udpClient.Dispose();
        }
    }
}

/*
 * Pairs a received datagram's bytes with the end point they came from.
 */
using System.Net;

namespace Common.Net
{
    public class UdpResponse
    {
        private readonly byte[] data;

        public UdpResponse(byte[] data, IPEndPoint remoteEndPoint)
        {
            this.data = data;
            RemoteEndPoint = remoteEndPoint;
        }

        public IPEndPoint RemoteEndPoint { get; private set; }

        /// <summary>
        /// Returns the stored array itself, so every caller gets the same array.
        /// </summary>
        public byte[] GetData()
        {
            return data;
        }
    }
}

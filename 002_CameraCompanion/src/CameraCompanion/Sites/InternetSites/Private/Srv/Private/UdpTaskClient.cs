namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    /// <summary>
    /// A client supporting the UDP DNS protocol
    /// https://tools.ietf.org/html/rfc1035
    /// Inspired by:
    /// https://en.wikipedia.org/wiki/Domain_Name_System
    /// http://www.codeproject.com/Tips/579168/SrvLookup
    /// http://stackoverflow.com/questions/26505327/sending-dns-srv-request-in-c-sharp
    /// </summary>
    internal class UdpTaskClient : IUdpTaskClient
    {
        // According to RFC DNS runs on port 53
        private const int DefaultDnsPort = 53;

        /// <summary>
        /// Send a byte array and return the response from the DNS server.
        /// </summary>
        /// <param name="dnsAddress">
        /// DNS server to ask, e.g. "8.8.8.8"
        /// </param>
        /// <param name="data">
        /// Complete byte array, according to RFC.
        /// </param>
        /// <param name="ct">
        /// Cancellation token.
        /// </param>
        /// <returns>
        /// Complete byte array provided by the DNS server.
        /// </returns>
        public async Task<IEnumerable<byte>> WriteAndReadAsync(string dnsAddress, IEnumerable<byte> data, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(dnsAddress);
            Parameter.RequiresNotNull(data);

            var dataArray = data.ToArray();
            
            // Only a literal IP address parses here; a host name throws FormatException. That
            // throw happens outside the try, so it is not converted.
            var ipEndPoint = new IPEndPoint(IPAddress.Parse(dnsAddress), DefaultDnsPort);

            // On cancellation the socket gets closed, and a pending call can then fail with
            // ObjectDisposedException, InvalidOperationException or NullReferenceException. All
            // three are turned into OperationCanceledException so callers see a plain
            // cancellation.
            try
            {
                return await WriteAndReadDataAsync(dataArray, ipEndPoint, ct);
            }
            catch (NullReferenceException e)
            {
                Log.Debug("Encountered null reference: {0}", e);
                throw new OperationCanceledException();
            }
            catch (ObjectDisposedException)
            {
                // The Socket defined in the UdpClient is closed
                // we supress this exception since we expect that and should not log error
                Log.Info("Socket closed.");
                throw new OperationCanceledException();
            }
            catch (InvalidOperationException)
            {
                Log.Info("Socket closed.");
                throw new OperationCanceledException();
            }
            catch (SocketException e)
            {
                // Real network errors are wrapped so callers can tell them apart from
                // cancellation.
                throw new DataStreamingException("Socket exception", e);
            }
        }

        private static async Task<IEnumerable<byte>> WriteAndReadDataAsync(byte[] dataArray, IPEndPoint ipEndPoint, CancellationToken ct)
        {
            // The APM calls take no token, so the registration closes the client to abort a
            // pending send or receive. The registration is disposed before the client.
            using (var udpClient = new UdpClient())
            using (ct.Register(udpClient.Close))
            {
                Log.Debug("Writing SRV request to {0} using UDP.", ipEndPoint.Address);
                await SendDataAsync(udpClient, dataArray, ipEndPoint);

                Log.Debug("Reading SRV UDP response.");
                // Returns the first datagram that arrives, whichever endpoint sent it.
                var result = await ReadDataAsync(udpClient);

                return result.AsEnumerable();
            }
        }

        private static async Task<byte[]> ReadDataAsync(UdpClient udpClient)
        {
            return await Task<byte[]>.Factory.FromAsync(
                udpClient.BeginReceive,
                result =>
                    {
                        var endPoint = new IPEndPoint(IPAddress.Any, 0);
                        return udpClient.EndReceive(result, ref endPoint);
                    },
                null);
        }

        private static async Task SendDataAsync(UdpClient udpClient, byte[] data, IPEndPoint endPoint)
        {
            // The byte count returned by EndSend is discarded.
            await Task<int>.Factory
                .FromAsync<byte[], int, IPEndPoint>(
                    udpClient.BeginSend,
                    udpClient.EndSend,
                    data,
                    data.Length,
                    endPoint,
                    null);
        }
    }
}

/*
 * Sends one DNS message over TCP to a server on port 53 and returns the reply bytes. Both
 * directions use the DNS-over-TCP framing: a two-byte big-endian length comes before the message.
 * Cancellation closes the client or stream, and the public method folds the exceptions that follow
 * into OperationCanceledException. IO and socket errors become DataStreamingException; the request
 * service turns both kinds into a null record.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using JetBrains.Annotations;

    /// <summary>
    ///     Tcp client for request.
    /// </summary>
    internal class TcpTaskClient : ITcpTaskClient
    {
        private const int DefaultDnsPort = 53;

        /// <summary>
        ///     Write and reads async.
        /// </summary>
        /// <param name="dnsAddress">  Dns address. </param>
        /// <param name="data"> Data. </param>
        /// <param name="ct"> Cancellation token.  </param>
        /// <returns> Returns data read. </returns>
        public async Task<IEnumerable<byte>> WriteAndReadAsync([NotNull]string dnsAddress, [NotNull]IEnumerable<byte> data, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(dnsAddress);
            Parameter.RequiresNotNull(data);
            // The request data may be a lazy concatenation, so it is copied once here to get its
            // length and a stable buffer.
            var requestData = data.ToArray();
            try
            {
                return await WriteAndReadDataAsync(dnsAddress, requestData, ct);
            }
            catch (NullReferenceException ex)
            {
                // Seems like a race can happen outside of library
                // Re-throw as OperationCanceledException since this is expected by callers.
#pragma warning disable CC0057 // Unused parameters
                Log.Debug("Encountered null reference: {0}", ex);
#pragma warning restore CC0057 // Unused parameters
                throw new OperationCanceledException();
            }
            catch (ObjectDisposedException)
            {
                Log.Info("Socket closed.");

                // Re-throw as OperationCanceledException since this is expected by callers.
                throw new OperationCanceledException();
            }
            catch (InvalidOperationException)
            {
                // Re-throw as OperationCanceledException since this is expected by callers.
                throw new OperationCanceledException();
            }
            catch (System.IO.IOException ex)
            {
                // A short reply's EndOfStreamException is an IOException and lands here too;
                // TaskCanceledException from the stream helpers is already an
                // OperationCanceledException and passes through unchanged.
                throw new DataStreamingException("IO exception", ex);
            }
            catch (SocketException ex)
            {
                throw new DataStreamingException("Socket exception", ex);
            }
        }

        [NotNull]
        private static async Task<IEnumerable<byte>> WriteAndReadDataAsync(string dnsAddress, [NotNull] byte[] dataArray, CancellationToken ct)
        {
            // Disposed on every exit path, so each request opens and closes its own connection.
            using (var tcpClient = new TcpClient())
            {
                await ConnectAsync(tcpClient, dnsAddress, DefaultDnsPort, ct);
                var stream = tcpClient.GetStream();
#pragma warning disable CC0005 // Overload this method to use a default value for parameter 'replaceIfExists'
                Log.Debug("Writing SRV request to {0} using TCP.", dnsAddress);
#pragma warning restore CC0005 // Overload this method to use a default value for parameter 'replaceIfExists'
                // The length prefix has to be written before the message, since the framing puts
                // the size first.
                await WriteDataLengthAsync(stream, dataArray.Length, ct);
                await stream.WriteAsyncEx(dataArray, 0, dataArray.Length, ct);

                Log.Debug("Reading SRV TCP response.");
                // The reply uses the same framing: two length bytes, then exactly that many bytes,
                // so nothing after the announced length is read.
                var packetSize = await GetPacketSizeAsync(stream, ct);
                var data = await stream.ReadDataAsync(packetSize, ct);
                return data.AsEnumerable();
            }
        }

        [NotNull]
        private static async Task ConnectAsync([NotNull] TcpClient tcpClient, [NotNull] string address, int port, CancellationToken ct)
        {
            // Closing the client on cancellation aborts the pending connect; the public method
            // translates the exception that follows.
            using (ct.Register(tcpClient.Close))
            {
                await Task.Factory.FromAsync(
                    tcpClient.BeginConnect,
                    tcpClient.EndConnect,
                    address,
                    port,
                    null);
            }
        }

        /// <summary>
        /// Splits the length into high and low bytes, e.g. 300 gives 0x01, 0x2C; only the low 16
        /// bits are kept.
        /// </summary>
        private static async Task WriteDataLengthAsync(NetworkStream stream, int dataLength, CancellationToken ct)
        {
            // DNS over TCP resulted in appending size as two byte value.
            // See: https://tools.ietf.org/html/rfc1035
            var dataLengthBytes = new[]
            {
                (byte)((dataLength >> 8) & 0xFF), (byte)(dataLength & 0xFF)
            };
            await stream.WriteAsyncEx(dataLengthBytes, 0, dataLengthBytes.Length, ct);
        }

        private static async Task<int> GetPacketSizeAsync(NetworkStream stream, CancellationToken ct)
        {
            var data = await stream.ReadDataAsync(2, ct);
            var databyte = data.ToList();
            // Rebuilds the big-endian length, so 0x01, 0x2C gives 300; the result ranges from 0 to
            // 65535.
            return databyte[0] << 8 | databyte[1];
        }
    }
}

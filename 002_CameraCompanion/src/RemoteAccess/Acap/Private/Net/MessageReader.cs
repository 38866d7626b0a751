/*
 * Reads one framed setup response from the ACAP stream: a four-byte response code, a four-byte
 * data length, then that many data bytes. ReadAsync delegates to ReadResponseAsync. That method
 * reads the two header fields with ReadFromStreamAsync, maps the code through responseCodeLookup
 * and reads the body in chunks with ReadDataFromStreamAsync. Cancellation, disposal, socket and
 * I/O failures are rewrapped as RemoteAccessSetupException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    /// <summary>
    /// Reads and parses responses from ACAP
    /// </summary>
    internal class MessageReader : IMessageReader
    {
        /// <summary>
        /// Width in bytes of each header field, both the response code and the data length.
        /// </summary>
        private const int HeaderFieldLength = 4;

        /// <summary>
        /// Asynchronously reads a <see cref="SetupResponse" />
        /// </summary>
        /// <param name="stream">Stream to read data from</param>
        /// <param name="ct">Token for cancellation</param>
        /// <returns><see cref="SetupResponse" /> that represents the result of the ACAP response</returns>
        public async Task<SetupResponse> ReadAsync(IStreamWrapper stream, CancellationToken ct)
        {
            return await this.ReadResponseAsync(stream, ct);
        }

        private async Task<SetupResponse> ReadResponseAsync(IStreamWrapper stream, CancellationToken ct)
        {
            try
            {
                byte[] responseCodeBuffer = await ReadFromStreamAsync(HeaderFieldLength, stream, ct);
                // The code field is read first and the length second, in wire order. The code is
                // converted only after both fields are read, so an unknown code is reported ahead
                // of a negative length.
                int responseDataSize = (await ReadFromStreamAsync(HeaderFieldLength, stream, ct)).ToInt32FromNetworkBytes();
                ResponseCode responseCode = this.ConvertToResponseCode(responseCodeBuffer.ToInt32FromNetworkBytes());
                if (responseDataSize < 0)
                {
                    throw new RemoteAccessSetupException("Setup failed, invalid response data size " + responseDataSize);
                }

                // A length of zero yields an empty array without another read, so a header-only
                // response completes after eight bytes.
                var responseDataBuffer = responseDataSize != 0 ? await ReadDataFromStreamAsync(responseDataSize, stream, ct) : new byte[0];

                return new SetupResponse(responseCode, responseDataBuffer);
            }
            catch (OperationCanceledException exception)
            {
                throw new RemoteAccessSetupException("Setup failed because operation was canceled", exception);
            }
            catch (ObjectDisposedException exception)
            {
                throw new RemoteAccessSetupException("Setup failed because stream was disposed", exception);
            }
            catch (SocketException exception)
            {
                throw new RemoteAccessSetupException("Setup failed because there was an error with the socket", exception);
            }
            catch (System.IO.IOException exception)
            {
                throw new RemoteAccessSetupException("Setup failed because an error occurred while reading from stream", exception);
            }
        }

        private ResponseCode ConvertToResponseCode(int value)
        {
            ResponseCode responseCode;

            // Only 0x1 and 0x2 are known. Any other value, for example 0x3, fails the setup
            // instead of being passed on.
            if (!this.responseCodeLookup.TryGetValue(value, out responseCode))
            {
                throw new RemoteAccessSetupException("Setup failed, unknown response code " + value);
            }

            return responseCode;
        }

        /// <summary>
        /// Reads exactly bytesToRead bytes in chunks of at most 4096. For 5000 bytes the buffer is
        /// 4096 long; a full first read leaves 904, and the next read asks for only 904, so no
        /// bytes past the body are consumed.
        /// </summary>
        private static async Task<byte[]> ReadDataFromStreamAsync(int bytesToRead, IStreamWrapper stream, CancellationToken ct)
        {
            const int ChunkSize = 4096;

            using (var data = new System.IO.MemoryStream())
            {
                byte[] chunk = new byte[Math.Min(bytesToRead, ChunkSize)];

                while (bytesToRead > 0)
                {
                    int read = await stream.ReadAsync(chunk, 0, Math.Min(bytesToRead, chunk.Length), ct);

                    // A zero-byte read means the stream ended before the announced length arrived.
                    if (read == 0)
                    {
                        throw new RemoteAccessSetupException("Stream closed unexpectedly");
                    }

                    data.Write(chunk, 0, read);
                    bytesToRead -= read;
                }

                return data.ToArray();
            }
        }

        /// <summary>
        /// Fills a fixed-size buffer and resumes after partial reads. For four bytes where the
        /// first read returns 3, offset becomes 4 - 1 = 3 and the next read requests the last byte.
        /// The do-while always reads at least once.
        /// </summary>
        private static async Task<byte[]> ReadFromStreamAsync(int bytesToRead, IStreamWrapper stream, CancellationToken ct)
        {
            byte[] buffer = new byte[bytesToRead];
            do
            {
                int offset = buffer.Length - bytesToRead;
                int read = await stream.ReadAsync(buffer, offset, bytesToRead, ct);

                if (read == 0)
                {
                    throw new RemoteAccessSetupException("Stream closed unexpectedly");
                }

                bytesToRead -= read;
            }
            while (bytesToRead > 0);

            return buffer;
        }

        /// <summary>
        /// Maps wire values to response codes for ConvertToResponseCode.
        /// </summary>
        private readonly IDictionary<int, ResponseCode> responseCodeLookup = new Dictionary<int, ResponseCode>
        {
            { 0x1, ResponseCode.Success },
            { 0x2, ResponseCode.Error }
        };
    }
}

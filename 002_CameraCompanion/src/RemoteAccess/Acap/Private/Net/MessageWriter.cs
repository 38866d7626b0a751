/*
 * Serializes a setup request into one byte frame and writes it to the ACAP stream in a single
 * WriteAsync call. The frame holds the request type's operation code, the UTF-8 byte length of the
 * message, and the message bytes. Both header values are produced by ToNetworkBytes. Cancellation,
 * disposal, socket and I/O failures are rewrapped as RemoteAccessSetupException.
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
    /// Writes requests to ACAP
    /// </summary>
    internal class MessageWriter : IMessageWriter
    {
        /// <summary>
        /// Asynchronously writes a <see cref="SetupRequest" />
        /// </summary>
        /// <param name="stream">Stream to write data to</param>
        /// <param name="request"><see cref="SetupRequest" /></param>
        /// <param name="ct">Token for cancellation</param>
        public async Task WriteAsync(SetupRequest request, IStreamWrapper stream, CancellationToken ct)
        {
            try
            {
                // The whole frame is built before anything is written, so errors while building it
                // surface before any bytes are sent.
                byte[] buffer = GetBytes(request);

                await stream.WriteAsync(buffer, 0, buffer.Length, ct);
            }
            catch (OperationCanceledException exception)
            {
                ThrowRemoteAccessSetupException("Setup failed because operation was cancelled", exception);
            }
            catch (ObjectDisposedException exception)
            {
                ThrowRemoteAccessSetupException("Setup failed because stream was disposed", exception);
            }
            catch (SocketException exception)
            {
                ThrowRemoteAccessSetupException("Setup failed because of socket error", exception);
            }
            catch (System.IO.IOException exception)
            {
                ThrowRemoteAccessSetupException("Setup failed because an error occured while writing to stream", exception);
            }
        }

        private byte[] GetBytes(SetupRequest request)
        {
            // The length field counts UTF-8 bytes, not characters: "é" is one character but two
            // bytes.
            var messageBytes = System.Text.Encoding.UTF8.GetBytes(request.Message);

            // The indexer throws KeyNotFoundException for a request type missing from
            // operationLookup, and WriteAsync does not catch that exception.
            byte[] operationBuffer = this.operationLookup[request.RequestType].ToNetworkBytes();
            
            byte[] messageSizeBuffer = messageBytes.Length.ToNetworkBytes();

            return CombineByteArrays(new[] { operationBuffer, messageSizeBuffer, messageBytes });
        }

        /// <summary>
        /// Concatenates the arrays in list order. count tracks the write position, so operation
        /// code, length and message are placed back to back with no gaps.
        /// </summary>
        private static byte[] CombineByteArrays(IReadOnlyList<byte[]> arrays)
        {
            byte[] combined = new byte[arrays.Sum(s => s.Length)];

            int count = 0;

            foreach (var array in arrays)
            {
                Buffer.BlockCopy(array, 0, combined, count, array.Length);

                count += array.Length;
            }

            return combined;
        }

        /// <summary>
        /// Each catch in WriteAsync calls this helper, which always throws, so WriteAsync never
        /// completes normally after a caught failure.
        /// </summary>
        private static void ThrowRemoteAccessSetupException(string message, Exception innerException)
        {
            throw new RemoteAccessSetupException(message, innerException);
        }

        /// <summary>
        /// Operation codes for the five request types.
        /// </summary>
        private readonly IDictionary<AcapRequestType, int> operationLookup = new Dictionary<AcapRequestType, int>
        {
            { AcapRequestType.PublicKey, 0x1 },
            { AcapRequestType.Signature, 0x2 },
            { AcapRequestType.SetAddress, 0x3 },
            { AcapRequestType.SetDeviceCredentials, 0x4 },
            { AcapRequestType.SetSalt, 0x5 }
        };
    }
}

/*
 * Wraps a Stream so that reads and writes go through WithCancellationAsync with a cleanup
 * callback, and adds chunked copying between wrappers. Reads, writes and CopyToAsync all use the
 * same inner stream, which Dispose releases once.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    internal class StreamWrapper : IStreamWrapper, IDisposable
    {
        private Stream innerStream;

        public StreamWrapper(Stream stream)
        {
            this.innerStream = stream;
        }

        public Task<int> ReadAsync(byte[] buffer, int offset, int length, CancellationToken ct)
        {
            // The callback given to WithCancellationAsync runs CleanupAsync on the underlying read
            // task, wrapped by FailOnFaulted. When the callback runs is decided by
            // WithCancellationAsync.
            return this.innerStream.ReadAsync(buffer, offset, length, ct).WithCancellationAsync(t => this.CleanupAsync(t).FailOnFaulted(), ct);
        }

        public Task WriteAsync(byte[] buffer, int offset, int length, CancellationToken ct)
        {
            return this.innerStream.WriteAsync(buffer, offset, length, ct).WithCancellationAsync(t => this.CleanupAsync(t).FailOnFaulted(), ct);
        }

        public Stream GetInnerStream()
        {
            return this.innerStream;
        }

        public void Close()
        {
            this.innerStream.Close();
        }

        public async Task CopyToAsync(IStreamWrapper destination, int bufferSize, CancellationToken ct)
        {
            var buffer = new byte[bufferSize];
            int bytesRead;
            // Copies until a read returns zero bytes. Each write sends only bytesRead bytes, so a
            // short final read copies no stale buffer contents.
            while ((bytesRead = await this.ReadAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false)) != 0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead, ct).ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            // The null check and reset make a second Dispose call do nothing.
            if (this.innerStream != null)
            {
                this.innerStream.Dispose();
                this.innerStream = null;
            }
        }

        /// <summary>
        /// Awaits the given task and disposes the inner stream once the task completes.
        /// Cancellation, disposal and socket exceptions are logged at debug level rather than
        /// rethrown; other exception types propagate.
        /// </summary>
        private async Task CleanupAsync(Task task)
        {
            try
            {
                await task;
                this.innerStream.Dispose();
            }
            catch (OperationCanceledException exception)
            {
                Log.Debug(exception);
            }
            catch (ObjectDisposedException exception)
            {
                Log.Debug(exception);
            }
            catch (SocketException exception)
            {
                Log.Debug(exception);
            }
        }
    }
}

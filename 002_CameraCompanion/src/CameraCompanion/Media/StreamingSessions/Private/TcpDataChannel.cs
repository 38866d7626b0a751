/*
 * Wraps a NetworkStream as a data channel. The async read and write members delegate to the
 * stream's ToReadDataAsync and ToWriteDataAsync adapters, and the synchronous Write maps socket
 * failures to streaming exceptions. The channel disposes the stream once, and its read, write and
 * async members refuse to run after disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.MediaStreaming.DataStreaming;

namespace CameraCompanion.Media.StreamingSessions.Private
{
	internal class TcpDataChannel : IExtendedDataChannel
	{
		private readonly NetworkStream connectionStream;
		private bool isDisposed;
		private readonly ILog log = Log.Create();

		public TcpDataChannel(NetworkStream connectionStream)
		{
			Parameter.RequiresNotNull(connectionStream, nameof(connectionStream));

			this.connectionStream = connectionStream;
			log.Debug("Constructing");
		}

		public async Task<IEnumerable<byte>> ReadAsync(int numberBytes, CancellationToken ct)
		{
			ThrowIfDisposed();
            return await connectionStream.ToReadDataAsync()(numberBytes, ct);
		}

		public async Task WriteAsync(IEnumerable<byte> data, CancellationToken ct)
		{
			Parameter.RequiresNotNull(data, nameof(data));

			ThrowIfDisposed();
            await connectionStream.ToWriteDataAsync()(data, ct);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken ct = default(CancellationToken))
		{
			throw new NotSupportedException();
		}

		public int Read(byte[] buffer, int offset, int count, CancellationToken ct)
		{
			throw new NotSupportedException();
		}

		public void Write(byte[] buffer, int offset, int count, CancellationToken ct)
		{
			ThrowIfDisposed();
			ct.ThrowIfCancellationRequested();

			// Cancelling closes the stream, which makes a Write that is blocked on the socket
			// fail. Disposing the registration afterwards stops a later cancellation from closing
			// the stream.
			using (var ctr = ct.Register(connectionStream.Close))
			{
				try
				{
					connectionStream.Write(buffer, offset, count);
				}
				catch (IOException e)
				{
					// An IOException after cancellation is taken to come from the close above and
					// is reported as cancellation; otherwise it is wrapped in
					// DataStreamingException.
					if (ct.IsCancellationRequested)
					{
						throw new OperationCanceledException();
					}
                    else
					{
						throw new DataStreamingException("Could not write data to TCP channel.", e);
					}
				}
				catch (ObjectDisposedException)
				{
					// A stream that was already closed, by cancellation or by disposal, is
					// reported as cancellation.
					throw new OperationCanceledException();
				}
				catch (InvalidOperationException)
				{
					throw new OperationCanceledException();
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!isDisposed)
			{
				if (disposing)
				{
					log.Debug("Disposing");
					DisposeManagedResources();
				}

				isDisposed = true;
			}
		}

		private void DisposeManagedResources() => connectionStream.Dispose();

		private void ThrowIfDisposed()
		{
			if (isDisposed)
			{
                throw new ObjectDisposedException(GetType().FullName);
			}
		}
	}
}

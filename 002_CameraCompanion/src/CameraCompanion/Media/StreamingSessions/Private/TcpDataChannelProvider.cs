/*
 * Turns an accepted socket into a TcpDataChannel over a NetworkStream that owns the socket, with
 * read and write timeouts of 60000 ms.
 */
using System;
using System.Net.Sockets;
using Telvonex.Core.Contracts;
using Telvonex.MediaStreaming.DataStreaming;

namespace CameraCompanion.Media.StreamingSessions.Private
{
	internal class TcpDataChannelProvider : ITcpDataChannelProvider
	{
		private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(1);

		public IExtendedDataChannel GetTcpDataChannel(Socket socket)
		{
			Parameter.RequiresNotNull(socket, nameof(socket));

			NetworkStream stream = null;
			try
			{
				stream = new NetworkStream(socket, true);
				stream.ReadTimeout = (int)Timeout.TotalMilliseconds;
				stream.WriteTimeout = (int)Timeout.TotalMilliseconds;
				TcpDataChannel dc = new TcpDataChannel(stream);
				// Clearing the local stops finally from disposing a stream the channel now owns;
				// an earlier failure disposes the stream and the socket with it.
				stream = null;
				return dc;
			}
			finally
			{
				stream?.Dispose();
			}
		}
	}
}

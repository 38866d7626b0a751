/*
 * Accepts inbound TCP connections for media streaming, reads one streaming request from each, and
 * serves it from a registered connection point. The server socket hands every accepted socket to
 * ReceiveConnection. That method wraps the socket in a data channel and parses the request. It
 * answers 400 when parsing fails, 404 when no connection point matches the request's identifier,
 * and otherwise 200 followed by a filter chain run on a live or playback filter thread. Start must
 * be called before registering or unregistering connection points. Those calls and incoming
 * connections share a concurrent dictionary keyed by identifier.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using Telvonex.MediaStreaming;
using Telvonex.MediaStreaming.DataStreaming;
using Telvonex.MediaStreaming.Protocols.Http;

namespace CameraCompanion.Media.StreamingSessions.Private
{
	[SingleInstance]
	internal class StreamingSessionService : IStreamingSessionService, IDisposable
	{
		private readonly IStreamingRequestParser streamingRequestParser;
		private readonly ITcpDataChannelProvider tcpDataChannelProvider;
		private readonly Streaming.IFilterThreadProvider filterThreadProvider;
		private readonly Func<Telvonex.MediaStreaming.IFilterThread, IFilterChainRunner> filterChainProvider;
		/// <summary>
		/// Keyed by ConnectionPoint.Identifier; written by Register/Unregister and read by
		/// connection handlers, which may run at the same time.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, ConnectionPoint> connectionPoints;
		private readonly IServerSocket serverSocket;
		private bool isDisposed;
		private bool isStarted;

		public StreamingSessionService(Func<Action<Socket>, IServerSocket> serverSocketProvider, IStreamingRequestParser streamingRequestParser, ITcpDataChannelProvider tcpDataChannelProvider, Streaming.IFilterThreadProvider filterThreadProvider, Func<Telvonex.MediaStreaming.IFilterThread, IFilterChainRunner> filterChainProvider)
		{
			this.streamingRequestParser = streamingRequestParser;
			this.tcpDataChannelProvider = tcpDataChannelProvider;
			this.filterThreadProvider = filterThreadProvider;
			this.filterChainProvider = filterChainProvider;

			connectionPoints = new ConcurrentDictionary<Guid, ConnectionPoint>();
			// The provider receives ReceiveConnection as the callback for each accepted socket;
			// the socket is created here but started only in Start.
			serverSocket = serverSocketProvider(ReceiveConnection);
		}

		public event EventHandler<StreamingClientConnectedEventArgs> ClientConnected;
		public event EventHandler<StreamingSessionErrorEventArgs> SessionErrorOccurred;

		public void Start()
		{
			ThrowIfDisposed();
			Asserter.Requires(!isStarted, "This instance has already been started.");

			serverSocket.Start();
			// Set only after serverSocket.Start returns, so if starting throws, the instance stays
			// unstarted and Start can be called again.
			isStarted = true;
			Log.Info("Started listening to {0}", serverSocket.GetLocalEndPoint());
		}

		public IPEndPoint GetConnectionEndPoint()
		{
			ThrowIfDisposed();
			ThrowIfNotStarted();
			return serverSocket.GetLocalEndPoint();
		}

		public void RegisterConnectionPoint(ConnectionPoint connectionPoint)
		{
			Parameter.RequiresNotNull(connectionPoint, nameof(connectionPoint));

			ThrowIfDisposed();
			ThrowIfNotStarted();

			// TryAdd fails when a point with the same Identifier is already present, which is
			// treated as a caller error rather than replacing the stored point.
			if (connectionPoints.TryAdd(connectionPoint.Identifier, connectionPoint))
			{
				Log.Info("Registered {0}", connectionPoint);
			}
			else
			{
				Asserter.Fail("{0} was registered twice.", connectionPoint);
			}
		}

		public void UnregisterConnectionPoint(ConnectionPoint connectionPoint)
		{
			Parameter.RequiresNotNull(connectionPoint, nameof(connectionPoint));

			ThrowIfDisposed();
			ThrowIfNotStarted();

			ConnectionPoint foundConnectionPoint;
			// Removal is by Identifier, so the removed instance may be a different object from the
			// argument; the log uses the one that was stored.
			if (connectionPoints.TryRemove(connectionPoint.Identifier, out foundConnectionPoint))
			{
				Log.Info("Unregistered {0}", foundConnectionPoint);
			}
			else
			{
				Asserter.Fail("{0} was not registered or unregistered twice.", connectionPoint);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void OnClientConnected(StreamingClientConnectedEventArgs e) => RaiseEvent(ClientConnected, e);

		protected virtual void OnSessionErrorOccurred(StreamingSessionErrorEventArgs e) => RaiseEvent(SessionErrorOccurred, e);

		protected virtual void Dispose(bool disposing)
		{
			// A second Dispose does nothing; with disposing false only the flag is set and the
			// server socket is left alone.
			if (!isDisposed)
			{
				if (disposing)
				{
					Log.Debug("Disposing");
					DisposeManagedResources();
				}

				isDisposed = true;
			}
		}

		private static async Task HandleBadStreamingRequestAsync(WriteDataAsync writeDataAsync, StreamingRequestException e, CancellationToken ct)
		{
			Log.Warn("Could not parse streaming request: {0}", e);
			HttpResponse httpResponse = new HttpResponse(400, "Bad Request");

			try
			{
				await writeDataAsync(httpResponse.ToByteArray(), ct);
			}
			catch (DataStreamingException e2)
			{
				Log.Warn("Could not send HTTP response: {0}", e2);
			}
		}

		/// <summary>
		/// The event's delegate arrives as a value, so the null check and the invocation use the
		/// same snapshot even if a handler unsubscribes meanwhile.
		/// </summary>
		private void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
		{
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Passes CancellationToken.None, so the session ends through completion or failure rather
		/// than through a token.
		/// </summary>
		private void ReceiveConnection(Socket socket) => ReceiveConnectionAsync(socket, CancellationToken.None).FailOnFaulted();

		private async Task ReceiveConnectionAsync(Socket socket, CancellationToken ct)
		{
			try
			{
				var tcpDataChannel = tcpDataChannelProvider.GetTcpDataChannel(socket);

				StreamingRequest streamingRequest;
				try
				{
					streamingRequest = await streamingRequestParser.ParseAsync(tcpDataChannel.ReadAsync, ct);
				}
				catch (StreamingRequestException e)
				{
					// For an unparsable request a 400 is sent and the handler returns, leaving the
					// socket to be closed by the finally block.
					await HandleBadStreamingRequestAsync(tcpDataChannel.WriteAsync, e, ct);
					return;
				}

				ConnectionPoint connectionPoint;
				// Only identifiers registered through RegisterConnectionPoint are served; any
				// other identifier gets a 404.
				if (!connectionPoints.TryGetValue(streamingRequest.Identifier, out connectionPoint))
				{
					await DenyStreamingRequestAsync(tcpDataChannel, streamingRequest, ct);
					return;
				}

				await AcceptStreamingRequestAsync(tcpDataChannel, streamingRequest, connectionPoint, ct);
			}
			catch (OperationCanceledException)
			{
			}
			catch (DataStreamingException e)
			{
				// Cancellation ends the session silently, and a channel failure is logged as a
				// warning; other exception types propagate out of this method.
				Log.Warn("Unexpected inbound data transfer failure: {0}; Aborting Streaming session with client.", e);
			}
			finally
			{
				// Runs on every path, including the 400 and 404 replies and failed sessions, so
				// each accepted socket is closed when its handler finishes.
				socket.Close();
			}
		}

		private static async Task DenyStreamingRequestAsync(IDataChannel dataChannel, StreamingRequest streamingRequest, CancellationToken ct)
		{
			Log.Warn("Streaming request denied. Connection point {0} does not exist.", streamingRequest.Identifier);
			HttpResponse httpResponse = new HttpResponse(404, "Not Found");

			try
			{
				await dataChannel.WriteAsync(httpResponse.ToByteArray(), ct);
			}
			catch (DataStreamingException e)
			{
				Log.Warn("Could not send HTTP response: {0}", e);
			}
		}

		private async Task AcceptStreamingRequestAsync(IExtendedDataChannel dataChannel, StreamingRequest streamingRequest, ConnectionPoint connectionPoint, CancellationToken ct)
		{
			Log.Info("Accepting streaming request to {0}, for position {1}.", connectionPoint, streamingRequest.Position);

			IFilterThread filterThread = null;
			// The lambda reads filterThread when it runs, not when it is created, so it sees the
			// thread assigned on the next line. This lets the callback handed to that thread
			// interrupt the thread itself.
			Action receiverStopped = () => filterThread.Interrupt();
			filterThread = CreateFilterThread(connectionPoint, streamingRequest.Position, dataChannel, receiverStopped);

			// The filter thread and chain runner are built before the 200 reply is sent, so an
			// exception while building them leaves the client with no reply.
			var filterChainRunner = filterChainProvider(filterThread);

			HttpResponse httpResponse = new HttpResponse(200, "OK");

			try
			{
				await dataChannel.WriteAsync(httpResponse.ToByteArray(), ct);
			}
			catch (DataStreamingException e)
			{
				Log.Warn("Could not send HTTP response: {0}", e);
				Log.Warn("Aborting stream request.");
				// If the 200 reply cannot be written, ClientConnected is not raised and the chain
				// is not run.
				return;
			}

			StreamingClientConnectedEventArgs e_args = new StreamingClientConnectedEventArgs(connectionPoint);
			OnClientConnected(e_args);

			await ExecuteFilterChainAsync(filterChainRunner, connectionPoint, ct);
		}

		private async Task ExecuteFilterChainAsync(IFilterChainRunner filterChainRunner, ConnectionPoint connectionPoint, CancellationToken ct)
		{
			// Catch clauses are tested in order. NoContact and UnauthorizedAccess get their own
			// error codes, and any other MediaException is reported as Unknown; none is rethrown.
			try
			{
				await filterChainRunner.ExecuteAsync(ct);
			}
			catch (NoContactException)
			{
				OnSessionErrorOccurred(new StreamingSessionErrorEventArgs(connectionPoint, StreamingSessionError.NoContact));
			}
			catch (UnauthorizedMediaAccessException)
			{
				OnSessionErrorOccurred(new StreamingSessionErrorEventArgs(connectionPoint, StreamingSessionError.UnauthorizedAccess));
			}
			catch (MediaException)
			{
				OnSessionErrorOccurred(new StreamingSessionErrorEventArgs(connectionPoint, StreamingSessionError.Unknown));
			}
		}

		private IFilterThread CreateFilterThread(ConnectionPoint connectionPoint, TimeSpan? timeOffset, IExtendedDataChannel dataChannel, Action receiverStopped)
		{
			// Chooses the thread by the connection point's runtime type; the request's time offset
			// is used only for playback.
			var liveConnectionPoint = connectionPoint as LiveConnectionPoint;
			if (liveConnectionPoint != null)
			{
				return filterThreadProvider.CreateLiveThread(connectionPoint.MediaServerInformation, liveConnectionPoint.LiveMediaConfiguration, dataChannel, receiverStopped, liveConnectionPoint.UpdateDataRateAction, liveConnectionPoint.VideoInfoAction);
			}

			var playbackConnectionPoint = connectionPoint as PlaybackConnectionPoint;
			if (playbackConnectionPoint != null)
			{
				// Lifted nullable addition: if either the recording start time or the offset is
				// null, the result is null; otherwise a start of 10:00:00 plus an offset of
				// 00:05:30 gives 10:05:30.
				DateTime? offsetPlaybackStartTime = playbackConnectionPoint.PlaybackConfiguration.RecordingStartTime + timeOffset;

				return filterThreadProvider.CreatePlaybackThread(
					connectionPoint.MediaServerInformation,
					playbackConnectionPoint.PlaybackConfiguration,
					offsetPlaybackStartTime,
					dataChannel,
					receiverStopped,
					playbackConnectionPoint.VideoInfoAction,
					playbackConnectionPoint.FrameRateLimit,
					playbackConnectionPoint.VideoFrameRate);
			}

			// Any other ConnectionPoint subtype throws here, and the exception leaves
			// AcceptStreamingRequestAsync before any reply is sent.
			throw Asserter.FailException("Invalid connection point: {0}", connectionPoint);
		}

		private void DisposeManagedResources()
		{
			// The server socket is disposed only if its implementation is IDisposable; registered
			// connection points are not touched.
			IDisposable disposableServerSocket = serverSocket as IDisposable;
			if (disposableServerSocket != null)
				disposableServerSocket.Dispose();
		}

		private void ThrowIfDisposed()
		{
			if (isDisposed)
				throw new ObjectDisposedException(GetType().FullName);
		}

		private void ThrowIfNotStarted()
		{
			if (!isStarted)
			{
				throw new InvalidOperationException("This instance has not been started.");
			}
		}
	}
}

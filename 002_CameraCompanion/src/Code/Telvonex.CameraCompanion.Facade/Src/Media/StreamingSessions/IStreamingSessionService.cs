/*
 * Streaming session host. Start it, get the endpoint that clients connect to, and register or
 * unregister connection points. Client connections and session errors arrive through events.
 */
using System;
using System.Net;

namespace CameraCompanion.Media.StreamingSessions
{
	public interface IStreamingSessionService
	{
		event EventHandler<StreamingClientConnectedEventArgs> ClientConnected;
		event EventHandler<StreamingSessionErrorEventArgs> SessionErrorOccurred;

		void Start();
		IPEndPoint GetConnectionEndPoint();

		void RegisterConnectionPoint(ConnectionPoint connectionPoint);
		void UnregisterConnectionPoint(ConnectionPoint connectionPoint);
	}
}

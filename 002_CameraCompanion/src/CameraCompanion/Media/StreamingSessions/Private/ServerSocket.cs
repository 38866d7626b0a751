/*
 * Listens for TCP connections on the IPv4 loopback address, at a port the operating system picks,
 * and hands each accepted socket to the callback given at construction. Start binds, listens and
 * posts the first asynchronous accept. Each completed accept posts the next one before running the
 * callback, so accepting continues while the callback works. GetLocalEndPoint reports the chosen
 * port, and only between Start and Dispose. Dispose closes the listener, which ends the accept
 * loop, and syncRoot keeps any new accept from being posted after that.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    internal class ServerSocket : IServerSocket
    {
        /// <summary>
        /// Number of pending connections the operating system may queue before they are accepted.
        /// </summary>
        private const int SocketBacklog = 60;
        private readonly Socket socket;
        private readonly Action<Socket> receiveConnection;
        private readonly object syncRoot = new object();

        private bool isDisposed;
        private bool isStarted;

        public ServerSocket(Action<Socket> receiveConnection)
        {
            Parameter.RequiresNotNull(receiveConnection, "receiveConnection");

            this.receiveConnection = receiveConnection;
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        public void Start()
        {
            ThrowIfDisposed();

            if (isStarted)
            {
                throw new InvalidOperationException("This instance has already been started.");
            }

            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // Port 0 makes the operating system pick a free port, which GetLocalEndPoint reads
            // back. Binding to loopback means only local processes can connect.
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            socket.Listen(SocketBacklog);
            Log.Debug("Start listening to {0}", socket.LocalEndPoint);

            socket.BeginAccept(AcceptSocket, null);
            // The flag is set only after the first accept has been posted, so an exception from
            // Bind or Listen leaves the instance unstarted.
            isStarted = true;
        }

        public IPEndPoint GetLocalEndPoint()
        {
            ThrowIfDisposed();

            if (!isStarted)
            {
                throw new InvalidOperationException("This instance has not been started.");
            }
            return (IPEndPoint)socket.LocalEndPoint;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (syncRoot)
            {
                if (!isDisposed)
                {
                    if (disposing)
                    {
                        Log.Debug("Disposing");
                        DisposeManagedResources();
                    }
                    // The flag is set whether or not disposing is true, so any later Dispose call
                    // does nothing.
                    isDisposed = true;
                }
            }
        }

        private void DisposeManagedResources()
        {
            socket.Dispose();
        }

        private void ThrowIfDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        private void AcceptSocket(IAsyncResult ar)
        {
            Log.Context(() =>
            {
                Log.Debug("Connection requested.");
                Socket clientSocket;
                try
                {
                    clientSocket = socket.EndAccept(ar);
                }
                catch (ObjectDisposedException)
                {
                    // Closing the listener in Dispose completes the pending accept with this
                    // exception. The loop then stops without posting another accept.
                    Log.Debug("Listening canceled because socket is closed");
                    return;
                }
                catch (SocketException e)
                {
                    Log.Warn("Could not accept connection: {0}", e);
                    // A failed accept does not end listening; the next accept is still posted.
                    BeginAccept();
                    return;
                }

                // The next accept is posted before the callback runs, so another client can
                // connect while this one is handled.
                BeginAccept();
                Log.Debug("Client connected");

                Log.Debug("Before launching external action");
                // The accepted socket is neither stored nor closed here, so the callback owns it.
                receiveConnection(clientSocket);
                Log.Debug("After launching external action");
            });
        }

        private void BeginAccept()
        {
            lock (syncRoot)
            {
                // isDisposed is checked under the same lock that Dispose holds, so no accept is
                // posted on a closed socket.
                if (!isDisposed)
                {
                    socket.BeginAccept(AcceptSocket, null);
                }
            }
        }
    }
}

/*
 * Owns a TcpClient created at construction and lets callers connect with a cancellation token.
 * GetStream wraps the client's network stream through the supplied factory on first use and
 * returns that same wrapper on later calls. Dispose closes the client, disposes the wrapper and
 * clears both fields, so a second Dispose does nothing.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    internal class TcpClientWrapper : ITcpClientWrapper, IDisposable
    {
        private readonly Func<Stream, IStreamWrapper> streamWrapperProvider;
        private IStreamWrapper streamWrapper;
        private TcpClient innerClient;

        public TcpClientWrapper(Func<Stream, IStreamWrapper> streamWrapperProvider)
        {
            this.streamWrapperProvider = streamWrapperProvider;
            this.innerClient = new TcpClient();
        }

        public Task ConnectAsync(IPAddress address, int port, CancellationToken ct)
        {
            return innerClient.ConnectAsync(address, port).WithCancellationAsync(ct);
        }

        public IStreamWrapper GetStream()
        {
            // The wrapper is created only once; it requires a connected client, since it is built
            // from the client's stream on first call.
            return streamWrapper ?? (streamWrapper = streamWrapperProvider(innerClient.GetStream()));
        }

        public void Dispose()
        {
            // The null checks and resets make repeated Dispose calls harmless.
            if (innerClient != null)
            {
                innerClient.Close();
                innerClient = null;
            }

            if (streamWrapper != null)
            {
                streamWrapper.Dispose();
                streamWrapper = null;
            }
        }
    }
}

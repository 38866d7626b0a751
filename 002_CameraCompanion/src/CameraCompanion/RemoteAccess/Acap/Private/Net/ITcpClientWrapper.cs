/*
 * Disposable TCP client abstraction: connect to an address and port with cancellation, then obtain
 * the connection as an IStreamWrapper.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface ITcpClientWrapper : IDisposable
    {
        Task ConnectAsync(IPAddress address, int port, CancellationToken ct);

        IStreamWrapper GetStream();
    }
}

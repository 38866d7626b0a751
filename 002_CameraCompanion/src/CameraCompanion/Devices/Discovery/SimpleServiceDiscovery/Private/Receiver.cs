/*
 * Runs one SSDP UDP socket on a local endpoint. It acts either as a unicast receiver that also
 * sends the search requests or, when given a multicast address, as a listener joined to that
 * group. Start creates the socket, runs a blocking receive loop alongside the sender, and waits
 * for both. Cancellation closes the socket from a token callback to break the pending Receive, and
 * the resulting disposal or interrupt errors count as a normal stop.
 */
namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Security;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Core.Threading;

    using global::Common.Net;

    internal class Receiver : IReceiver
    {
        /// <summary>
        /// Multicast time-to-live applied to every socket this class creates.
        /// </summary>
        private const int IpMulticastTimeToLive = 64;
        private readonly ISender sender;
        private readonly Func<EndPoint, IUdpClientWrapper> udpClientWrapperProvider;
        /// <summary>
        /// Used both as the endpoint the socket is created for and, in multicast mode, as the local
        /// interface address for joining the group.
        /// </summary>
        private readonly IPEndPoint networkInterface;
        /// <summary>
        /// Null selects unicast mode, in which this receiver also sends the searches.
        /// </summary>
        private readonly IPAddress multicastAddress;

        public Receiver(ISender sender, Func<EndPoint, IUdpClientWrapper> udpClientWrapperProvider, IPEndPoint networkInterface, IPAddress multicastAddress = null)
        {
            this.sender = sender;
            this.udpClientWrapperProvider = udpClientWrapperProvider;
            this.networkInterface = networkInterface;
            this.multicastAddress = multicastAddress;
        }

        private bool IsUsingMulticast => this.multicastAddress != null;

        public async Task StartAnnouncementRequestAsync(Action<UdpResponse> reportUdpResponseAction, SearchOption searchOptions, CancellationToken ct)
        {
            Parameter.RequiresNotNull(reportUdpResponseAction, nameof(reportUdpResponseAction));

            ct.ThrowIfCancellationRequested();

            Log.Info("SSDP receiver started on interface: {0}", this.networkInterface);

            try
            {
                var udpClient = this.CreateUdpClient();
                // The registration is disposed only after both tasks finish, so a cancellation
                // while receiving still closes the socket and unblocks Receive.
                using (this.RegisterCancellationAction(udpClient, ct))
                {
                    var receiverTask = this.StartReceiverTasksAsync(udpClient, reportUdpResponseAction, ct);
                    var senderTask = this.StartSenderTaskAsync(udpClient, searchOptions, ct);
                    // Receiving normally ends only by an exception once the socket is closed, so a
                    // cancelled search usually leaves through the catch blocks below rather than
                    // reaching this log line.
                    await Task.WhenAll(receiverTask, senderTask);

                    Log.Info("SSDP receiver and sender have finished: {0}", this.networkInterface);
                }
            }
            catch (SecurityException e)
            {
                Log.Warn("Socket binding failed {0}", e);
                throw new SsdpException("Security error, {0}", e);
            }
            catch (ObjectDisposedException e)
            {
                Log.Info("Exception when closed udp client, may occur normally: {0}", e);
            }
            catch (SocketException e)
            {
                // Interrupted or OperationAborted means the socket was closed under a pending
                // receive, which is counted as a clean stop.
                if (IsSocketShutdownException(e))
                {
                    Log.Info("Socket was closed");
                    return;
                }

                Log.Warn("Retrieving data from socket failed interface {0}, {1}", this.networkInterface, e);
                throw new SsdpException("Socket error, {0}", e);
            }
        }

        private Task StartReceiverTasksAsync(IUdpClientWrapper udpClient, Action<UdpResponse> reportUdpResponseAction, CancellationToken ct)
        {
            return LongRunningTask.Run(() => ReceiveAnnouncements(udpClient, reportUdpResponseAction, ct));
        }

        private async Task StartSenderTaskAsync(IUdpClientWrapper udpClient, SearchOption searchOptions, CancellationToken ct)
        {
            // Only a unicast receiver sends searches, and it sends them from the same socket, so
            // replies arrive on the port it listens on. A multicast receiver only listens, and
            // this task completes at once.
            if (!this.IsUsingMulticast)
            {
                await this.sender.StartAsync(udpClient, searchOptions, ct);
            }
        }

        private CancellationTokenRegistration RegisterCancellationAction(IUdpClientWrapper udpClient, CancellationToken ct)
        {
            return ct.Register(() =>
                {
                    // Close can race with the receive loop or hit an already closed socket, so
                    // these errors are logged and swallowed inside the callback.
                    try
                    {
                        udpClient.Close();
                        Log.Debug("SSDP receiver stopped on interface: {0}", this.networkInterface);
                    }
                    catch (SocketException e)
                    {
                        Log.Info("Problems when closing udp client, may occur normally: {0}", e);
                    }
                    catch (ObjectDisposedException e)
                    {
                        Log.Info("Problems when closing udp client, may occur normally: {0}", e);
                    }
                });
        }

        private IUdpClientWrapper CreateUdpClient()
        {
            var udpClient = this.udpClientWrapperProvider(this.networkInterface);
            udpClient.SetIPMulticastTimeToLive(IpMulticastTimeToLive);

            if (IsUsingMulticast)
            {
                udpClient.JoinMulticastGroup(this.multicastAddress, this.networkInterface.Address);
            }

            return udpClient;
        }

        private void ReceiveAnnouncements(IUdpClientWrapper udpClient, Action<UdpResponse> reportUdpResponseAction, CancellationToken ct)
        {
            Log.Debug("Receive announcements started on interface {0}, multicast address {1}", this.networkInterface, IsUsingMulticast ? this.multicastAddress.ToString() : "not used");

            // The token is checked only between datagrams. A blocked Receive ends when the
            // callback closes the socket, which throws out of this loop.
            while (!ct.IsCancellationRequested)
            {
                var udpResponse = udpClient.Receive();
                // The callback runs on the receive thread, so an exception from it ends the loop
                // and fails the receiver task.
                reportUdpResponseAction(udpResponse);
            }

            Log.Debug("Receive announcements completed on interface {0}", this.networkInterface);
        }

        /// <remarks>See http://stackoverflow.com/questions/5401336/can-a-pending-synchronous-udp-socket-receive-be-cancelled-without-closing-the-so for more information</remarks>
        private static bool IsSocketShutdownException(Exception exception)
        {
            // Throws InvalidCastException for any non-socket exception, but the only caller passes
            // a SocketException.
            var socketException = exception as SocketException;
            if (socketException == null)
            {
                throw new InvalidCastException("The exception is not an socket exception");
            }

            return socketException.SocketErrorCode == SocketError.Interrupted || socketException.SocketErrorCode == SocketError.OperationAborted;
        }
    }
}

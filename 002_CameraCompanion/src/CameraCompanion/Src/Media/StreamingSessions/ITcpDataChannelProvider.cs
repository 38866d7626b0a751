/*
 * Turns a TCP socket into an extended data channel for media streaming.
 */
using System.Net.Sockets;
using Telvonex.MediaStreaming.DataStreaming;

namespace CameraCompanion.Media.StreamingSessions
{
    public interface ITcpDataChannelProvider
    {
        IExtendedDataChannel GetTcpDataChannel(Socket socket);
    }
}

// Stand-in for the maker's library Telvonex.RemoteAccess (Telvonex.RemoteAccess.Connection): tells whether a device reached
// through remote access is connected peer to peer rather than through the relay.
using Telvonex.RemoteAccess.Device;

namespace Telvonex.RemoteAccess.Connection
{
    public interface IPeerToPeerStatusService
    {
        bool IsUsingPeerToPeer(DeviceSerialNumber serialNumber);
    }
}

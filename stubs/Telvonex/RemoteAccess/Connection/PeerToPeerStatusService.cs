// Stand-in for the maker's library Telvonex.RemoteAccess (Telvonex.RemoteAccess.Connection): the remote access service that
// sets up peer-to-peer connections is not rebuilt (see the proxy stand-in: connections stay direct), so no device is ever
// connected peer to peer through it.
using Telvonex.Core.Logging;
using Telvonex.RemoteAccess.Device;

namespace Telvonex.RemoteAccess.Connection
{
    public class PeerToPeerStatusService : IPeerToPeerStatusService
    {
        public bool IsUsingPeerToPeer(DeviceSerialNumber serialNumber)
        {
            Log.Debug("No peer-to-peer connection to {0}: no remote access service here", serialNumber);
            return false;
        }
    }
}

// Stand-in for the maker's library Telvonex.Vapix: a network share a device knows (where it is, who it logs in as, whether it is the device's bound disk).
namespace Telvonex.Vapix.Shares
{
    public class NetworkShare
    {
        public NetworkShare(string shareId, string niceName, string address, string share, string userName, bool isBound, string diskId)
        {
            ShareId = shareId;
            NiceName = niceName;
            Address = address;
            Share = share;
            UserName = userName;
            IsBound = isBound;
            DiskId = diskId;
        }

        public string ShareId { get; private set; }

        public string NiceName { get; private set; }

        /// <summary>The host of the share (a name or an address).</summary>
        public string Address { get; private set; }

        /// <summary>The share's name on the host.</summary>
        public string Share { get; private set; }

        public string UserName { get; private set; }

        public bool IsBound { get; private set; }

        /// <summary>The disk id the share has when bound; null otherwise.</summary>
        public string DiskId { get; private set; }

        /// <summary>\\address\share</summary>
        public string Path => @"\\" + Address + @"\" + Share;
    }
}

// Stand-in for the maker's library Telvonex.Vapix (Telvonex.Vapix.Parameters.Network): the names of a camera's network
// parameters that remote access reads and sets (UPnP NAT traversal, the maker's dynamic DNS service).
namespace Telvonex.Vapix.Parameters.Network
{
    public static class UPnP
    {
        public static class NATTraversal
        {
            public const string Enabled = "Network.UPnP.NATTraversal.Enabled";
        }
    }

    public static class TelvonexNS
    {
        public const string Enabled = "Network.TelvonexNS.Enabled";
    }

    /// <summary>The camera's name servers: from DHCP, or the addresses set.</summary>
    public static class Resolver
    {
        public const string ObtainFromDHCP = "Network.Resolver.ObtainFromDHCP";
        public const string NameServer1 = "Network.Resolver.NameServer1";
        public const string NameServer2 = "Network.Resolver.NameServer2";
    }
}

namespace Telvonex.Vapix.Parameters
{
    /// <summary>The camera's own network parameters that the configuration sheet reads: how it gets its address ("dhcp" or "none").</summary>
    public static class NetworkInterface
    {
        public const string BootProto = "Network.BootProto";
    }
}

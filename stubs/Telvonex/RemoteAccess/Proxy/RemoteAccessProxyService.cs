// Stand-in for the maker's library Telvonex.RemoteAccess.Proxy: the remote access service is a server that is not
// rebuilt, so no proxy is set up; the request is logged.
using Telvonex.Core.Logging;

namespace Telvonex.RemoteAccess.Proxy
{
    public class RemoteAccessProxyService : IRemoteAccessProxyService
    {
        public void EnableProxy(string topLevelDomainName)
        {
            Log.Info("Remote access proxy requested for domain '{0}': no remote access service here, connections stay direct",
                topLevelDomainName);
        }
    }
}

// Stand-in for the maker's library Telvonex.RemoteAccess.Proxy: reaches cameras through the maker's remote access service.
namespace Telvonex.RemoteAccess.Proxy
{
    public interface IRemoteAccessProxyService
    {
        void EnableProxy(string topLevelDomainName);
    }
}

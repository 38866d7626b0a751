// Stand-in for the maker's library Telvonex.RemoteAccess.Signing: the hash that names a device in the remote access domain.
namespace Telvonex.RemoteAccess.Signing
{
    public interface IHashCalculator
    {
        string ComputeHash(string text);
    }
}

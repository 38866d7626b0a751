// Stand-in for the maker's library Telvonex.Vapix: lets HTTP responses of cameras with non-conforming headers be read.
namespace Telvonex.Vapix
{
    public interface IUnsafeHeaderService
    {
        void Start();
    }
}

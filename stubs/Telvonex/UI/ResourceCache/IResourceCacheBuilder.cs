// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.ResourceCache): builds the cache of the application's resources once the theme is loaded.
namespace Telvonex.UI.ResourceCache
{
    public interface IResourceCacheBuilder
    {
        void BuildCache();
    }
}

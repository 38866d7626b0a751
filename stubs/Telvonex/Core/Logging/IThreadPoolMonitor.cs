// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): logs the use of the thread pool.
namespace Telvonex.Core.Logging
{
    public interface IThreadPoolMonitor
    {
        void Start();
    }
}

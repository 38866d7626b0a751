// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): logs when the UI thread stops answering.
namespace Telvonex.Core.Logging
{
    public interface IUIThreadMonitor
    {
        void Start();
    }
}

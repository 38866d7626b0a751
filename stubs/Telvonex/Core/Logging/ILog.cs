// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): a logger of one class, made by Log.Create.
namespace Telvonex.Core.Logging
{
    public interface ILog
    {
        void Debug(string format, params object[] args);

        void Info(string format, params object[] args);
    }
}

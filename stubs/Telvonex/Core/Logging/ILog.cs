// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): a logger of one class, made by Log.Create.
namespace Telvonex.Core.Logging
{
    public interface ILog
    {
        void Debug(string format, params object[] args);

        void Info(string format, params object[] args);

        void Trace(object message);

        // The message is made only when tracing is on.
        void Trace(System.Func<string> message);
    }
}

// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Threading): reports the progress of a long operation.
using System;

namespace Telvonex.Core.Threading
{
    public interface IProgressNotifier<T>
    {
        event EventHandler<EventArgs<T>> NewProgress;
    }

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}

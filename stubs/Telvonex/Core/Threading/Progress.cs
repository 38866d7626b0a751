// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Threading): progress of a long operation, reported by
// its producer and handed to an action and to the listeners of NewProgress.
using System;

namespace Telvonex.Core.Threading
{
    public interface IProgressProducer<T>
    {
        void Report(T value);
    }

    public interface IProgress<T> : IProgressProducer<T>, IProgressNotifier<T>
    {
    }

    public class Progress<T> : IProgress<T>
    {
        private readonly Action<T> handler;

        // A progress that nobody follows.
        public static readonly Progress<T> None = new Progress<T>();

        public Progress()
        {
        }

        public Progress(Action<T> handler)
        {
            this.handler = handler;
        }

        public event EventHandler<EventArgs<T>> NewProgress;

        public void Report(T value)
        {
            handler?.Invoke(value);
            NewProgress?.Invoke(this, new EventArgs<T>(value));
        }
    }
}

// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Threading): tasks that have already ended, and tasks that end
// after a delay.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Core.Threading
{
    public static class TaskBuilder
    {
        public static Task Delay(TimeSpan delay)
        {
            return Task.Delay(delay);
        }

        public static Task Delay(TimeSpan delay, CancellationToken cancellationToken)
        {
            return Task.Delay(delay, cancellationToken);
        }

        public static Task<T> FromException<T>(Exception exception)
        {
            return Task.FromException<T>(exception);
        }

        public static Task<T> FromResult<T>(T result)
        {
            return Task.FromResult(result);
        }

        public static Task FromIsCompleted()
        {
            return Task.CompletedTask;
        }

        public static Task FromIsCanceled()
        {
            return Task.FromCanceled(new CancellationToken(true));
        }

        public static Task<T> FromIsCanceled<T>()
        {
            return Task.FromCanceled<T>(new CancellationToken(true));
        }
    }
}

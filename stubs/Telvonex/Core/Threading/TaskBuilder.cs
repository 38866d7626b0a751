// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Threading): tasks that have already ended.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Core.Threading
{
    public static class TaskBuilder
    {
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

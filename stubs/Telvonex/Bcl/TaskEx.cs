// Stand-in for Microsoft.Bcl.Async (System.Threading.Tasks.TaskEx), which the maker's Telvonex.Dewarp library was built against: TaskEx.Run is Task.Run, TaskEx.FromResult Task.FromResult.
using System;

namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task<TResult> Run<TResult>(Func<TResult> function)
        {
            return Task.Run(function);
        }

        public static Task<TResult> FromResult<TResult>(TResult result)
        {
            return Task.FromResult(result);
        }
    }
}

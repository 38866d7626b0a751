// Stand-in for Microsoft.Bcl.Async (System.Threading.Tasks.TaskEx), which the maker's Telvonex.Dewarp library was built against: TaskEx.Run is Task.Run.
using System;

namespace System.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task<TResult> Run<TResult>(Func<TResult> function)
        {
            return Task.Run(function);
        }
    }
}

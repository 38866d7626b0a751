// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Extensions): a task without a value seen as a task with one.
using System.Threading.Tasks;

namespace Telvonex.Core.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>A task that ends as the task ends, with the value true when it succeeds.</summary>
        public static async Task<bool> TypedTaskFromTask(this Task task)
        {
            await task.ConfigureAwait(false);
            return true;
        }
    }
}

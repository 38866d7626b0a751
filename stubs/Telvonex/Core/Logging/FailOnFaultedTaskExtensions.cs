// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): reports a task that faults.
using System;
using System.Threading.Tasks;
using Telvonex.Core.Logging;

namespace Telvonex.Core.Logging
{
    public class FailOnFaultedTaskEventArgs : EventArgs
    {
        public FailOnFaultedTaskEventArgs(Task faultedTask)
        {
            FaultedTask = faultedTask;
        }

        public Task FaultedTask { get; private set; }
    }

    public static class FailOnFaultedTaskExtensions
    {
        public static event EventHandler<FailOnFaultedTaskEventArgs> FailOnFaultedTask;

        internal static void Report(Task task)
        {
            Log.Error("Task faulted: {0}", task.Exception);
            var handler = FailOnFaultedTask;
            if (handler != null)
            {
                handler(null, new FailOnFaultedTaskEventArgs(task));
            }
        }
    }
}

namespace System.Threading.Tasks
{
    public static class FailOnFaultedExtensions
    {
        public static void FailOnFaulted(this Task task)
        {
            task.ContinueWith(FailOnFaultedTaskExtensions.Report, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

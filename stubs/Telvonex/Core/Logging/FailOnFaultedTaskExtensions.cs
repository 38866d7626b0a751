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

// Task extensions of the maker's library: declared outside any namespace, as their callers use them without a using line.
public static class FailOnFaultedExtensions
{
    public static void FailOnFaulted(this Task task)
    {
        task.ContinueWith(FailOnFaultedTaskExtensions.Report, TaskContinuationOptions.OnlyOnFaulted);
    }

    public static TaskCatcher Catch(this Task task)
    {
        return new TaskCatcher(task);
    }
}

public class TaskCatcher
{
    private readonly Task task;

    public TaskCatcher(Task task)
    {
        this.task = task;
    }

    public Task Exception<TException>(Action<TException> handler) where TException : Exception
    {
        return task.ContinueWith(
            t =>
            {
                var exception = t.Exception == null ? null : t.Exception.GetBaseException() as TException;
                if (exception == null)
                {
                    t.GetAwaiter().GetResult();
                    return;
                }

                handler(exception);
            },
            TaskScheduler.Default);
    }

    /// <summary>When the task faults with a <typeparamref name="TException"/>, runs the handler and faults with the exception (or with the handler's own).</summary>
    public async Task ExceptionAndThrow<TException>(Action<TException> handler) where TException : Exception
    {
        try
        {
            await task.ConfigureAwait(false);
        }
        catch (TException e) when (!(e is OperationCanceledException) || typeof(OperationCanceledException).IsAssignableFrom(typeof(TException)))
        {
            handler(e);
            throw;
        }
    }
}

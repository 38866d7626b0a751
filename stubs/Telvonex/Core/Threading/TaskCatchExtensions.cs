// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Threading): handlers of the exceptions of a task with a
// value, by type (task.Catch().Exception<T>(handler), task.Catch().ExceptionAndThrow<T>(handler); a task without a value:
// TaskCatcher). Declared outside any namespace, as their callers use them without a using line. A cancellation passes on.
using System;
using System.Threading.Tasks;

public static class TaskCatchExtensions
{
    public static TaskCatch<T> Catch<T>(this Task<T> task)
    {
        return new TaskCatch<T>(task);
    }
}

/// <summary>The handlers of the exceptions of a task with a value.</summary>
public sealed class TaskCatch<T>
{
    private readonly Task<T> task;

    internal TaskCatch(Task<T> task)
    {
        this.task = task;
    }

    /// <summary>When the task faults with a <typeparamref name="TException"/>, runs the handler and ends well (without the value; unless the handler throws).</summary>
    public Task Exception<TException>(Action<TException> handler) where TException : Exception
    {
        return ((Task)task).Catch().Exception(handler);
    }

    /// <summary>When the task faults with a <typeparamref name="TException"/>, ends as the handler's task ends.</summary>
    public async Task<T> Exception<TException>(Func<TException, Task<T>> handler) where TException : Exception
    {
        try
        {
            return await task.ConfigureAwait(false);
        }
        catch (TException e) when (!(e is OperationCanceledException) || typeof(OperationCanceledException).IsAssignableFrom(typeof(TException)))
        {
            return await handler(e).ConfigureAwait(false);
        }
    }

    /// <summary>When the task faults with a <typeparamref name="TException"/>, runs the handler and faults with the exception (or with the handler's own).</summary>
    public async Task<T> ExceptionAndThrow<TException>(Action<TException> handler) where TException : Exception
    {
        try
        {
            return await task.ConfigureAwait(false);
        }
        catch (TException e) when (!(e is OperationCanceledException) || typeof(OperationCanceledException).IsAssignableFrom(typeof(TException)))
        {
            handler(e);
            throw;
        }
    }
}

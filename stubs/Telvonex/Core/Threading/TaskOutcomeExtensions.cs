// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Threading): continuations on success, and a task
// completion source that ends as another task ends. Declared outside any namespace, as their callers use them without
// a using line.
using System;
using System.Threading.Tasks;

public static class TaskOutcomeExtensions
{
    /// <summary>Runs <paramref name="next"/> when the task has succeeded; a fault or cancellation is passed on.</summary>
    public static async Task Then(this Task task, Action next)
    {
        await task.ConfigureAwait(false);
        next();
    }

    /// <summary>Runs <paramref name="next"/> when the task has succeeded and ends with its value; a fault or cancellation is passed on.</summary>
    public static async Task<TResult> Then<TResult>(this Task task, Func<TResult> next)
    {
        await task.ConfigureAwait(false);
        return next();
    }

    /// <summary>Passes the task's value to <paramref name="next"/> when it has succeeded and ends with its answer; a fault or cancellation is passed on.</summary>
    public static async Task<TResult> Then<T, TResult>(this Task<T> task, Func<T, TResult> next)
    {
        return next(await task.ConfigureAwait(false));
    }

    /// <summary>Passes the task's value to <paramref name="next"/> when it has succeeded; a fault or cancellation is passed on.</summary>
    public static async Task Then<T>(this Task<T> task, Action<T> next)
    {
        next(await task.ConfigureAwait(false));
    }

    /// <summary>Starts <paramref name="next"/> when the task has succeeded and ends as it ends; a fault or cancellation is passed on.</summary>
    public static async Task Then(this Task task, Func<Task> next)
    {
        await task.ConfigureAwait(false);
        await next().ConfigureAwait(false);
    }

    /// <summary>Passes the task's value to <paramref name="next"/> when it has succeeded and ends as the task it starts ends; a fault or cancellation is passed on.</summary>
    public static async Task Then<T>(this Task<T> task, Func<T, Task> next)
    {
        await next(await task.ConfigureAwait(false)).ConfigureAwait(false);
    }

    /// <summary>Runs <paramref name="canceled"/> when the task is canceled; the returned task ends as the task ends otherwise.</summary>
    public static Task Canceled(this Task task, Action canceled)
    {
        return task.ContinueWith(t =>
        {
            if (t.IsCanceled)
            {
                canceled();
            }
            else
            {
                t.GetAwaiter().GetResult();
            }
        }, TaskContinuationOptions.ExecuteSynchronously);
    }

    /// <summary>Ends the source as the task ends (at once when it has ended): with its value, its exceptions or canceled.</summary>
    public static void TrySetOutcome<T>(this TaskCompletionSource<T> source, Task<T> task)
    {
        TrySetOutcome(source, task, () => task.Result);
    }

    /// <summary>Ends the source as the task ends (at once when it has ended), with the default value when it succeeds.</summary>
    public static void TrySetOutcome<T>(this TaskCompletionSource<T> source, Task task)
    {
        TrySetOutcome(source, task, () => default(T));
    }

    private static void TrySetOutcome<T>(TaskCompletionSource<T> source, Task task, Func<T> result)
    {
        if (task.IsCompleted)
        {
            SetOutcome(source, task, result);
        }
        else
        {
            task.ContinueWith(t => SetOutcome(source, t, result), TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    private static void SetOutcome<T>(TaskCompletionSource<T> source, Task task, Func<T> result)
    {
        if (task.IsFaulted)
        {
            source.TrySetException(task.Exception.InnerExceptions);
        }
        else if (task.IsCanceled)
        {
            source.TrySetCanceled();
        }
        else
        {
            source.TrySetResult(result());
        }
    }
}

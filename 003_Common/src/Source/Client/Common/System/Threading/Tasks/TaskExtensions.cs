using System;

namespace System.Threading.Tasks
{
    /// <summary>
    /// Provides a set of static (Shared in Visual Basic) methods that adds cancellation functionality to tasks.
    /// </summary>
    public static class TaskExtensions
    {   
        /// <summary>
        /// Creates a continuation that executes when the target <see cref="Task{TResult}"/> completes or is cancelled.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="ct">The cancellation token that will be checked prior to completing the returned task.</param>
        /// <typeparam name="T">The result type of the <see cref="Task{TResult}"/>.</typeparam>
        /// <returns>
        ///     A new continuation <see cref="Task{TResult}"/> that can be cancelled through the specified
        ///     cancellation token.
        /// </returns>
        public static async Task<T> WithCancellationAsync<T>(this Task<T> task, CancellationToken ct)
        {
            // Uses a no-op cleanup. The underlying task is not stopped on cancellation; it keeps
            // running unobserved.
            return await task.WithCancellationAsync(_ => { }, ct);
        }

        /// <summary>
        /// Creates a continuation that executes when the target <see cref="Task{TResult}"/> completes or is cancelled.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="cleanup">(Optional) If the task is canceled before completion, the task will be executed.</param>
        /// <param name="ct">The cancellation token that will be checked prior to completing the returned task.</param>
        /// <typeparam name="T">The result type of the <see cref="Task{TResult}"/>.</typeparam>
        /// <returns>
        ///     A new continuation <see cref="Task{TResult}"/> that can be cancelled through the specified
        ///     cancellation token.
        /// </returns>
        public static async Task<T> WithCancellationAsync<T>(this Task<T> task, Action<Task> cleanup, CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The registration completes tcs when ct fires. Disposing it when the using ends stops
            // a later cancellation from touching tcs.
            using (ct.Register(s => ((TaskCompletionSource<bool>)s).TrySetResult(true), tcs))
                if (task != await Task.WhenAny(task, tcs.Task))
                {
                    // Runs only when the token wins the race. The original task is still running,
                    // so cleanup is where it can be observed or disposed.
                    cleanup(task);
                    // The thrown exception carries ct, so callers can check which token caused it.
                    throw new OperationCanceledException(ct);
                }
            // The task has finished here; awaiting it returns the result or rethrows its own
            // exception or cancellation directly, not wrapped.
            return await task;
        }

        /// <summary>
        /// Creates a continuation that executes when the target <see cref="Task"/> completes or is cancelled.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="ct">The cancellation token that will be checked prior to completing the returned task.</param>
        /// <returns>
        ///     A new continuation <see cref="Task"/> that can be cancelled through the specified
        ///     cancellation token.
        /// </returns>
        public static async Task WithCancellationAsync(this Task task, CancellationToken ct)
        {
            // Same as the generic overload, for a task without a result.
            await task.WithCancellationAsync(_ => { }, ct);
        }

        /// <summary>
        /// Creates a continuation that executes when the target <see cref="Task"/> completes or is cancelled.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="cleanup">(Optional) If the task is canceled before completion, the task will be executed.</param>
        /// <param name="ct">The cancellation token that will be checked prior to completing the returned task.</param>
        /// <returns>
        ///     A new continuation <see cref="Task"/> that can be cancelled through the specified
        ///     cancellation token.
        /// </returns>
        public static async Task WithCancellationAsync(this Task task, Action<Task> cleanup, CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();
            using (ct.Register(s => ((TaskCompletionSource<bool>)s).TrySetResult(true), tcs))
                if (task != await Task.WhenAny(task, tcs.Task))
                {
                    // Same rule as the generic overload: the task keeps running after this point.
                    cleanup(task);
                    throw new OperationCanceledException(ct);
                }
            await task;
        }
    }
}

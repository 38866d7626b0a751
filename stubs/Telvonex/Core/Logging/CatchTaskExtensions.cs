// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): a task whose exception of one type is handled.
// Declared outside any namespace, as its callers use it without a using line.
using System;
using System.Threading.Tasks;

public static class CatchTaskExtensions
{
    /// <summary>
    /// The task, with an exception of the type <typeparamref name="TException"/> handed to <paramref name="handler"/> instead of
    /// passed on; another fault or a cancellation is passed on.
    /// </summary>
    public static Task Catch<TException>(this Task task, Action<TException> handler) where TException : Exception
    {
        return task.Catch().Exception(handler);
    }
}

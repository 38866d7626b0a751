using System;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;

namespace Common.Testing
{
    /// <summary>
    /// Provides extensions for asserting different states in tasks.
    /// </summary>
    public static class AssertTask
    {
        /// <summary>
        /// Asserts that a exception is thrown.
        /// </summary>
        /// <typeparam name="T">The expected exception type.</typeparam>
        /// <param name="task">The task to assert.</param>
        public static void WaitThrows<T>(Task task) where T : Exception
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException ex)
            {
                // Flatten unwraps nested AggregateExceptions; only the first inner exception is
                // checked.
                var inner = ex.Flatten().InnerException;

                // Wait also throws AggregateException for a canceled task, so cancellation is
                // tested before the exception type.
                if (task.IsCanceled)
                {
                    Asserter.Fail("Expected exception {0} but was canceled", typeof(T));
                }

                // The is test also accepts subclasses of T.
                if (inner is T)
                {
                    return;
                }

                Asserter.Fail("Expected type {0} was {1}, {2}", typeof(T), inner.GetType(), ex);
            }

            // Reached when Wait returns without throwing.
            Asserter.Fail("Expected exception {0}, not thrown", typeof(T));
        }

        /// <summary>
        /// Assert that a task is canceled.
        /// </summary>
        /// <param name="task">The task.</param>
        public static void WaitIsCanceled(Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException ex)
            {
                // Wait wraps cancellation in AggregateException, so the state is read from the
                // task itself.
                if (task.IsCanceled)
                {
                    return;
                }

                if (task.IsFaulted)
                {                    
                    Asserter.Fail("Task was not canceled, had exception {0}", ex);
                }
            }

            Asserter.Fail("Task completed OK but expected canceled");
        }
    }
}

using System;
namespace Common.ExceptionHandling
{

    /// <summary>
    /// Fail fast service interface.
    /// </summary>
    public interface IFailFastService
    {
        /// <summary>
        /// Managed way to fail fast
        /// </summary>
        /// <param name="errorMessage">
        /// Error message to log
        /// </param>
        /// <param name="fatalException">
        /// Exception causing the issue (if any)
        /// </param>
        void FailFast(string errorMessage, Exception fatalException);
    }
}

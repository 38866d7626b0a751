/*
 * Exposes the static fail-fast path as an injectable service, passing each call unchanged to
 * ExceptionHandler.FailFast.
 */
using System;
namespace Common.ExceptionHandling.Private
{

    /// <summary>
    /// Internal Fail fast service.
    /// </summary>
    internal class FailFastService : IFailFastService
    {
        /// <inheritdoc />
        public void FailFast(string errorMessage, Exception fatalException)
        {
            ExceptionHandler.FailFast(errorMessage, fatalException);
        }
    }
}

/*
 * Forwards fail-fast requests to the static ExceptionHandler behind an injectable interface.
 */
using System;

namespace CameraCompanion.Components.ExceptionHandling
{
    public class FailFastService : IFailFastService
    {
        public void FailFast(string errorMessage, Exception fatalException)
        {
            ExceptionHandler.FailFast(errorMessage, fatalException);
        }
    }
}

/*
 * Raised by the converters in this namespace for input they cannot read or do not support;
 * innerException is optional.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using System;

    [Serializable]
    internal class Rfc5545ParseException : Exception
    {
        public Rfc5545ParseException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}

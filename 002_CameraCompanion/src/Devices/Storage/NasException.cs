using System;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// A NAS's web interface did not do what was asked.
    /// </summary>
    public class NasException : Exception
    {
        public NasException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The NAS refused the credentials.
    /// </summary>
    public class NasAuthenticationException : NasException
    {
        public NasAuthenticationException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The NAS's answer could not be read.
    /// </summary>
    public class NasProtocolException : NasException
    {
        public NasProtocolException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}

namespace CameraCompanion.LogIn
{
    using System;
    using Telvonex.Core.Exceptions;

    [Serializable]
    public class UnknownDeviceException : Exception
    {
        public UnknownDeviceException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}

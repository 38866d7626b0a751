namespace CameraCompanion.LogIn
{
    using System;
    // using Telvonex.Core.Exceptions; (no such namespace in the maker's library stand-in; nothing of it is used here)

    [Serializable]
    public class UnknownDeviceException : Exception
    {
        public UnknownDeviceException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}

namespace CameraCompanion.LogIn
{
    using System;
    // using Telvonex.Core.Exceptions; (nothing of it is used)

    [Serializable]
    public class WrongDeviceException : Exception
    {
        /// <summary>
        /// Both arguments are optional and passed straight to Exception.
        /// </summary>
        public WrongDeviceException(string message = null, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}

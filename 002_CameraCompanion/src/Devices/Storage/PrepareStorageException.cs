using System;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// A camera's SD card or network share could not be made ready for recordings.
    /// </summary>
    public class PrepareStorageException : Exception
    {
        public PrepareStorageException(string message)
            : base(message)
        {
        }

        public PrepareStorageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

using System;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// A camera's storage could not be set up for recordings.
    /// </summary>
    public class StorageConfigurationException : Exception
    {
        public StorageConfigurationException(string message)
            : base(message)
        {
        }

        public StorageConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

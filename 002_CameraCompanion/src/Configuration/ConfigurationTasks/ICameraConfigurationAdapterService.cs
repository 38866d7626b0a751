using System.Collections.Generic;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// The configurations the program knows of a device's cameras (its video sources in the site), without asking it.
    /// </summary>
    public interface ICameraConfigurationAdapterService
    {
        /// <summary>The configuration last read or changed of each camera of the device that has one.</summary>
        IEnumerable<CameraConfiguration> GetCameraConfigurations(string serialNumber);
    }
}

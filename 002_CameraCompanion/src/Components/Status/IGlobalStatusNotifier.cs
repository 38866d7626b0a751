/*
 * Camera configuration observer that can be registered for a given set of cameras to follow their
 * configuration.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using System.Collections.Generic;

namespace CameraCompanion.Components.Status
{
    public interface IGlobalStatusNotifier : ICameraConfigurationObserver
    {
        void RegisterConfigurationObserver(IEnumerable<Camera> cameras);
    }
}

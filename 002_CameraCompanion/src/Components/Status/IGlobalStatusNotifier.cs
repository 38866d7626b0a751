using Services.Components.Cameras;
using Services.Components.Configuration.Cameras;
using System.Collections.Generic;

namespace CameraCompanion.Components.Status
{
    public interface IGlobalStatusNotifier : ICameraConfigurationObserver
    {
        void RegisterConfigurationObserver(IEnumerable<Camera> cameras);
    }
}

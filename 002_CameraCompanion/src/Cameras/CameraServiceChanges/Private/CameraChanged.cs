using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Logging;

namespace CameraCompanion.Cameras.CameraServiceChanges.Private
{
    /// <summary>
    /// Hands each change to the current site's camera list on to the camera lists of the workspaces.
    /// </summary>
    internal class CameraChanged : ICameraChanged
    {
        public void Added(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras added: {0}", cameras.Count());
        }

        public void Removed(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras removed: {0}", cameras.Count());
        }

        public void Changed(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras changed: {0}", cameras.Count());
        }

        public void Reordered(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras reordered: {0}", cameras.Count());
        }
    }
}

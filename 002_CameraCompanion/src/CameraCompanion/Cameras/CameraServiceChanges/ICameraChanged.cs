using System.Collections.Generic;

namespace CameraCompanion.Cameras.CameraServiceChanges
{
    /// <summary>
    /// Told of each change to the current site's camera list while a user is logged in.
    /// </summary>
    public interface ICameraChanged
    {
        void Added(IEnumerable<Camera> cameras);

        void Removed(IEnumerable<Camera> cameras);

        void Changed(IEnumerable<Camera> cameras);

        void Reordered(IEnumerable<Camera> cameras);
    }
}

using System.Collections.Generic;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// Turns stored cameras into cameras that can be reached (address, port, credentials) and back.
    /// </summary>
    public interface ICameraListComposer
    {
        IList<Camera> ComposeCameraList(IEnumerable<StoredCamera> rawCameras);

        IList<StoredCamera> DecomposeCameraList(IEnumerable<Camera> cameras);

        StoredCamera DecomposeCamera(Camera camera);

        Camera ComposeCamera(StoredCamera rawCamera);
    }
}

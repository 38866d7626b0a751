using System;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The camera was removed from the camera list while something was being done with it.
    /// </summary>
    public class CameraRemovedException : Exception
    {
        public CameraRemovedException()
        {
        }

        public CameraRemovedException(string message)
            : base(message)
        {
        }
    }
}

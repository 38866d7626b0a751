using System;

namespace CameraCompanion.Cameras
{
    [Serializable]
    public class CameraSerializable
    {
    }
}

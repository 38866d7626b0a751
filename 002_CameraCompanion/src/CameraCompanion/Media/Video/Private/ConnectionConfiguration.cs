using System;

namespace CameraCompanion.Media.Video.Private
{
    [Serializable]
    public class ConnectionConfiguration
    {
    }
}

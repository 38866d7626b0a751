using System;

namespace CameraCompanion.RemoteAccess
{
    [Serializable]
    public class RemoteAccessSettingsSerializable
    {
    }
}

using System;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    [Serializable]
    public class AutomaticCheckForUpdateSettings
    {
    }
}

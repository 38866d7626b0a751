namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// How far the program has read a camera's configuration, and what is wrong with it.
    /// </summary>
    public enum ConfigurationStatus
    {
        Unknown,
        Loading,
        Ok,
        NoContact,
        InvalidCredentials,
        CameraUnsupported,
        ConfigurationError,
        ConfigurationNeedsUpdate,
        Error,
        NotStarted,
        Blocked,
        Updating
    }
}

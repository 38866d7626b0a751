namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// Is told by <see cref="ICameraConfigurationService"/> when a camera's configuration has been read or changed.
    /// </summary>
    public interface ICameraConfigurationObserver
    {
        void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration);
    }
}

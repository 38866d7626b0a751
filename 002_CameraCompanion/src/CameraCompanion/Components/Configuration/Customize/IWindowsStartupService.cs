namespace CameraCompanion.Components.Configuration.Customize
{
    /// <summary>
    /// The service for managing if Camera Companion should start when Windows start.
    /// </summary>
    public interface IWindowsStartupService
    {
        /// <summary>
        /// Adds Camera Companion to the Windows startup registry.
        /// </summary>
        void AddApplicationToWindowsStartup();

        /// <summary>
        /// Removes Camera Companion from the Windows startup registry.
        /// </summary>
        void RemoveApplicationFromWindowsStartup();
    }
}

using System.Windows.Media;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for the camera snapshot.
    /// </summary>
    public interface ICameraSnapshotViewModel
    {
        /// <summary>
        /// Gets the snapshot for the camera.
        /// </summary>
        ImageSource Snapshot { get; }

        /// <summary>
        /// Gets the configuration status for the camera.
        /// </summary>
        ConfigurationStatus ConfigurationStatus { get; }

        /// <summary>
        /// Updates the view model with the information from the camera configuration.
        /// </summary>
        /// <param name="cameraConfiguration">Holds the configuration.</param>
        void Update(CameraConfiguration cameraConfiguration);
    }
}

using System.ComponentModel;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for an object holding the settings for a camera.
    /// </summary>
    public interface ICameraConfigurationViewModel : IViewModelBase, INotifyPropertyChanged, ICameraConfigurationObserver
    {
        /// <summary>
        /// Gets the camera.
        /// </summary>
        Camera Camera { get; }

        /// <summary>
        /// Gets the model for the snapshot of the camera.
        /// </summary>
        ICameraSnapshotViewModel CameraSnapshotViewModel { get; }

        /// <summary>
        /// Gets the model for the general information.
        /// </summary>
        IGeneralInformationViewModel GeneralInformationViewModel { get; }

        /// <summary>
        /// Gets the model for the status of the camera.
        /// </summary>
        IStatusViewModel StatusViewModel { get; }

        /// <summary>
        /// Gets the model for the recording settings.
        /// </summary>
        IRecordingSettingsViewModel RecordingSettingsViewModel { get; }

        /// <summary>
        /// Gets the model for the storage settings.
        /// </summary>
        IStorageSettingsViewModel StorageSettingsViewModel { get; }

        /// <summary>
        /// Gets the model for the video settings.
        /// </summary>
        IVideoSettingsViewModel VideoSettingsViewModel { get; }

        /// <summary>
        /// Gets whether the camera supports rotating the image.
        /// </summary>
        bool IsRotationSupported { get; }

        /// <summary>
        /// Gets whether the device support multiple views.
        /// </summary>
        bool IsMultipleViewDevice { get; }

        /// <summary>
        /// Gets whether the device supports multiple ports.
        /// </summary>
        bool IsMultiplePortDevice { get; }

        /// <summary>
        /// Gets whether this camera has an error.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// Removes this camera.
        /// </summary>
        void RemoveCamera();

        /// <summary>
        /// Checks if this camera has any ongoing recordings.
        /// </summary>
        /// <returns>True if this camera has any ongoing recordings, false otherwise.</returns>
        bool HasActiveRecordings();

        /// <summary>
        /// Rotates this camera clockwise.
        /// </summary>
        void RotateCameraClockwise();

        /// <summary>
        /// Rotates this camera counterclockwise.
        /// </summary>
        void RotateCameraCounterclockwise();

        /// <summary>
        /// Updates this camera.
        /// </summary>
        /// <param name="camera">Holds the new information for this camera.</param>
        void UpdateCamera(Camera camera);

        /// <summary>
        /// Refreshes this camera.
        /// </summary>
        void RefreshCamera();
    }
}

using System.Windows.Input;
using Services.Components.Cameras;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Defines interface for the ItemPlaybackControlViewModel class.
    /// </summary>
    public interface IItemPlaybackControlViewModel : IPlaybackControlViewModel
    {
        /// <summary>
        /// Gets the camera name.
        /// </summary>
        string CameraName { get; }

        /// <summary>
        /// Gets a value indicating whether playback item is reflecting status or not.
        /// </summary>
        bool IsReflectingStatus { get; }

        /// <summary>
        /// Gets the play pause command.
        /// </summary>
        ICommand PlayPauseCommand { get; }

        /// <summary>
        /// Updates the camera.
        /// </summary>
        /// <param name="updatedCamera">The updated camera.</param>
        void UpdateCamera(Camera updatedCamera);
    }
}

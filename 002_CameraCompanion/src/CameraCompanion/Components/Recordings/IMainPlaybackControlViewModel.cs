using Telvonex.Dewarp;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Defines interface for the PlaybackControlViewModel class.
    /// </summary>
    public interface IMainPlaybackControlViewModel : IPlaybackControlViewModel
    {
        /// <summary>
        /// Gets or sets the dewarping data.
        /// </summary>
        DewarpData DewarpData { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is high quality selected.
        /// </summary>
        bool IsHighQualitySelected { get; set; }

        /// <summary>
        /// Gets the quality toggle text.
        /// </summary>
        string QualityToggleText { get; }

        /// <summary>
        /// Gets a value indicating whether it is possible to take snapshot for this instance.
        /// </summary>
        /// <returns></returns>
        bool CanTakeSnapshot();
    }
}

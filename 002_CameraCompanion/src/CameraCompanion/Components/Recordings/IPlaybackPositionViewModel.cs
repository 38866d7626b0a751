using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Defines interface for the PlaybackPositionViewModel class.
    /// </summary>
    public interface IPlaybackPositionViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets the position text.
        /// </summary>
        string PositionText { get; }
    }
}

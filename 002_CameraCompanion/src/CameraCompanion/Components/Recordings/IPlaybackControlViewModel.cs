using System;
using LantaRia;
using Telvonex.UI.Mvvm;
using Services.Components.Cameras;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Defines interface for the PlaybackControlViewModel class.
    /// </summary>
    public interface IPlaybackControlViewModel : IViewModelBase
    {
        /// <summary>
        /// Gets the camera.
        /// </summary>
        Camera Camera { get; }

        /// <summary>
        /// Gets the absolute position.
        /// </summary>
        DateTime? AbsolutePosition { get; }

        /// <summary>
        /// Gets the status control view model.
        /// </summary>
        IPlaybackStatusControlViewModel StatusControlViewModel { get; }

        /// <summary>
        /// Gets the playback video control view model.
        /// </summary>
        IPlaybackVideoControlViewModel PlaybackVideoControlViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has audio.
        /// </summary>
        bool HasAudio { get; }
    }
}

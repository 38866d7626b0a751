using System;
using LantaRia;
using Telvonex.Dewarp;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Media;
using Services.Components.Cameras;
using Services.Components.Playback.Scheduling;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// The interface for the PlaybackVideoControlViewModel class.
    /// </summary>
    /// <seealso cref="Telvonex.UI.Mvvm.IViewModelBase" />
    public interface IPlaybackVideoControlViewModel : IViewModelBase
    {
        /// <summary>
        /// Raised when position is changed.
        /// </summary>
        event EventHandler<EventArgs> PositionChanged;

        /// <summary>
        /// Raised when playback has ended.
        /// </summary>
        event EventHandler<EventArgs> PlaybackEnded;

        /// <summary>
        /// Raised when state is unloaded.
        /// </summary>
        event EventHandler<EventArgs> Unloaded;

        /// <summary>
        /// Gets the camera.
        /// </summary>
        Camera Camera { get; }

        /// <summary>
        /// Gets or sets the state of the actual.
        /// </summary>
        ActualState ActualState { get; set; }

        /// <summary>
        /// Gets or sets the connection URL.
        /// </summary>
        Uri ConnectionUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is stream error.
        /// </summary>
        bool IsStreamError { get; set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        TimeSpan Position { get; }

        /// <summary>
        /// Gets the absolute position.
        /// </summary>
        DateTime AbsolutePosition { get; }

        /// <summary>
        /// Gets or sets the state of the requested.
        /// </summary>
        RequestedState RequestedState { get; set; }

        /// <summary>
        /// Gets or sets the speed ratio.
        /// </summary>
        double SpeedRatio { get; set; }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        int Volume { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has audio.
        /// </summary>
        bool HasAudio { get; set; }

        /// <summary>
        /// Gets or sets the quality mode.
        /// </summary>
        H264QualityMode QualityMode { get; set; }

        /// <summary>
        /// Gets a value indicating whether the dewarp effect is supported.
        /// </summary>
        bool IsDewarpEffectSupported { get; }

        /// <summary>
        /// Gets the dewarping data.
        /// </summary>
        DewarpData DewarpData { get; }

        /// <summary>
        /// Gets or sets the tilt orientation.
        /// </summary>
        TiltOrientation TiltOrientation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to reuse the control.
        /// </summary>
        bool ReuseControl { get; set; }

        /// <summary>
        /// Gets a value indicating whether to disable the dewarp keyboard capturing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the dewarp is used in the context; otherwise, <c>false</c>.
        /// </value>
        bool DisableDewarpKeyboardCapturing { get; }

        /// <summary>
        /// Determines whether the specified recording clip is being played.
        /// </summary>
        bool IsPlayingRecording(RecordingClip otherRecordingClip);

        /// <summary>
        /// Changes the recording clip and waits until the new recording clip is attached.
        /// </summary>
        /// <param name="newRecordingClip">The new recording clip to play.</param>
        /// <param name="newPosition">The new position for the recording clip.</param>
        /// <exception cref="System.ArgumentNullException">newRecordingClip</exception>
        void ChangeRecordingClip(RecordingClip newRecordingClip, TimeSpan newPosition);

        /// <summary>
        /// Changes the playback position.
        /// </summary>
        /// <param name="newPosition">The new position.</param>
        void ChangePosition(TimeSpan newPosition);
        /// <summary>
        /// Gets the time since last frame.
        /// </summary>
        TimeSpan? TimeSinceLastFrame();
    }
}

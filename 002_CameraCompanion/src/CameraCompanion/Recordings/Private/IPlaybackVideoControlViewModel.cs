using System;
using System.ComponentModel;

using Telvonex.Dewarp;
using Telvonex.UI.Mvvm;

using LantaRia;

using CameraCompanion.Cameras;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Private;

internal interface IPlaybackVideoControlViewModel : IViewModelBase, INotifyPropertyChanged
{
    event EventHandler<EventArgs> PositionChanged;
    event EventHandler<EventArgs> PlaybackEnded;
    event EventHandler<EventArgs> Unloaded;

    Camera Camera { get; }

    /// <summary>
    /// Gets or sets an <see cref="ActualState" />.
    /// </summary>
    ActualState ActualState { get; set; }

    /// <summary>
    ///     Gets or sets connection URL.
    /// </summary>
    Uri? ConnectionUrl { get; set; }

    bool IsStreamError { get; set; }

    /// <summary>
    ///     Gets the current position of recording playback.
    /// </summary>
    TimeSpan Position { get; }

    /// <summary>
    /// Absolute date and time of playback, unlike Position, which is an offset from the stream
    /// start.
    /// </summary>
    DateTime AbsolutePosition { get; }

    /// <summary>Gets or sets a requested <see cref="RequestedState" />.</summary>
    RequestedState RequestedState { get; set; }

    /// <summary>
    ///     Gets or sets playback speed ratio, ranging from 0.25 to 32.0.
    /// </summary>
    double SpeedRatio { get; set; }

    /// <summary>
    ///     Gets or sets volume ranging from 0 to 100.
    /// </summary>
    int Volume { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether the underlying recording stream contains audio.
    /// </summary>
    bool HasAudio { get; set; }

    /// <summary>
    /// Quality requested from the H.264 stream.
    /// </summary>
    H264QualityMode QualityMode { get; set; }

    bool IsDewarpEffectSupported { get; }
    DewarpData DewarpData { get; }
    TiltOrientation TiltOrientation { get; set; }
    bool ReuseControl { get; set; }
    /// <summary>
    /// Read-only here; the implementation decides when keyboard capture for dewarping is off.
    /// </summary>
    bool DisableDewarpKeyboardCapturing { get; }

    /// <summary>
    /// Checks against the loaded clip so callers can avoid reloading the same one.
    /// </summary>
    bool IsPlayingRecording(RecordingClip otherRecordingClip);

    /// <summary>
    /// Swaps the clip and sets the start offset in one call; newPosition is measured from the
    /// stream start, as in ChangePosition.
    /// </summary>
    void ChangeRecordingClip(RecordingClip newRecordingClip, TimeSpan newPosition);

    /// <summary>
    ///     Changes the video player's position.
    /// </summary>
    /// <param name="newPosition">The new position, measured from the start of the stream.</param>
    void ChangePosition(TimeSpan newPosition);

    /// <summary>
    ///     Gets the time since the latest video frame arrived.
    /// </summary>
    /// <returns>
    ///     <c>null</c> if the time was unavailable, or the <see cref="TimeSpan" /> since the latest frame was received.
    /// </returns>
    TimeSpan? TimeSinceLastFrame();
}

using System;
using System.ComponentModel;

using Telvonex.UI.Mvvm;

using CameraCompanion.Cameras;
using CameraCompanion.Media.Status;

namespace CameraCompanion.Recordings.Private;

/// <summary>
/// Per-camera playback control.
/// </summary>
internal interface IPlaybackControlViewModel : IViewModelBase, INotifyPropertyChanged
{
    Camera Camera { get; }

    /// <summary>
    /// Null when no absolute position is known; the video control's AbsolutePosition is not
    /// nullable.
    /// </summary>
    DateTime? AbsolutePosition { get; }

    /// <summary>
    ///     Gets the view model for the per camera playback status control.
    /// </summary>
    IPlaybackStatusControlViewModel StatusControlViewModel { get; }

    /// <summary>
    ///     Gets the view model for the per camera playback video view.
    /// </summary>
    IPlaybackVideoControlViewModel PlaybackVideoControlViewModel { get; }

    bool HasAudio { get; }
}

/*
 * Controls recording playback for one selected camera at a time. Callers set the selected camera,
 * update the camera list, play, pause, stop, step between recordings, jump, and change speed.
 * SelectedCamera, CurrentState and SpeedRatio each have a matching change event. Separate events
 * report schedule triggers and search status, and NotifyPlaybackEnded is the call made when
 * playback of a clip ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Playback;

public interface IPlaybackService
{
    event EventHandler<EventArgs> SelectedCameraChanged;
    event EventHandler<EventArgs> CurrentStateChanged;
    event EventHandler<EventArgs> SpeedRatioChanged;
    event EventHandler<ScheduleTriggeredEventArgs> ScheduleTriggered;
    event EventHandler<SearchStatusEventArgs> SearchStatusUpdated;

    Camera SelectedCamera { get; }
    PlaybackState CurrentState { get; }
    double SpeedRatio { get; set; }

    int GetMainVideoClipHeight();
    int GetMainVideoClipWidth();
    /// <summary>
    /// The position is optional; passing null leaves the starting point up to the implementation.
    /// </summary>
    void SetSelectedCamera(Camera camera, DateTime? position = null);
    void UpdateCameras(IList<Camera> cameras);

    void Play();
    void Pause();

    [SuppressMessage(
        "Microsoft.Naming",
        "CA1716:IdentifiersShouldNotMatchKeywords",
        MessageId = "Stop",
        Justification = "Stop is not a keyword in C#."
    )]
    void Stop();
    void NextRecording();
    void PreviousRecording();
    void JumpForward();
    void JumpBackward();

    void NotifyPlaybackEnded();
}

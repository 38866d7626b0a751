using System;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// The resolution and frame rate chosen for a stream profile in the video settings, to be observed.
    /// </summary>
    internal interface IObservableProfileSettings : IObservable<ProfileData>
    {
    }
}

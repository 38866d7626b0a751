using System;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    /// <summary>
    /// Takes the resolution and frame rate chosen for a stream profile in the video settings.
    /// </summary>
    internal interface IProfileSettingsObserver : IObserver<ProfileData>
    {
    }
}

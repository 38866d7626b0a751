/*
 * Supplies a fixed 400 millisecond delay through IProfileChangeDelay, the same value on every
 * read.
 */
using System;
using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;


namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
    internal class ProfileChangeDelay : IProfileChangeDelay
    {
        public TimeSpan Delay
        {
            get { return TimeSpan.FromMilliseconds(400); }
        }
    }
}

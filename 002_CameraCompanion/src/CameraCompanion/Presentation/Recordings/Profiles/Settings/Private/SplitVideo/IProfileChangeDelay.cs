/*
 * Supplies a TimeSpan delay tied to stream profile changes.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo
{
    using System;

    internal interface IProfileChangeDelay
    {
        TimeSpan Delay { get; }
    }
}

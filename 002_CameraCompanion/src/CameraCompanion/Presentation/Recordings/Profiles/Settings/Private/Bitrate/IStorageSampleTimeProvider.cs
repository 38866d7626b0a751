/*
 * Supplies the time span over which a storage sample is taken.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    using System;

    internal interface IStorageSampleTimeProvider
    {
        TimeSpan SampleTime { get; }
    }
}

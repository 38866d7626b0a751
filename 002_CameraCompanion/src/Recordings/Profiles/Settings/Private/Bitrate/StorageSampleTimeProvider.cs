/*
 * Supplies a constant two-second sampling interval through IStorageSampleTimeProvider.
 */
using System;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class StorageSampleTimeProvider : IStorageSampleTimeProvider
    {
        public TimeSpan SampleTime => TimeSpan.FromSeconds(2);
    }
}

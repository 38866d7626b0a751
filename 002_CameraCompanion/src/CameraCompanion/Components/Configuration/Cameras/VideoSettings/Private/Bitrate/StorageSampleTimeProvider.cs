/*
 * Supplies a fixed two-second sampling period for the storage estimate.
 */
using System;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.Bitrate
{
    internal class StorageSampleTimeProvider : IStorageSampleTimeProvider
    {
        public TimeSpan SampleTime => TimeSpan.FromSeconds(2);
    }
}

using System;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.Bitrate
{
    /// <summary>
    /// Provides the span of time that one storage sample covers.
    /// </summary>
    internal interface IStorageSampleTimeProvider
    {
        /// <summary>
        /// Gets the total time.
        /// </summary>
        TimeSpan SampleTime { get; }
    }
}

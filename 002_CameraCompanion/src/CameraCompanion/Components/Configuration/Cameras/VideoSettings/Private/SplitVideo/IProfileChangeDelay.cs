using System;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
    /// <summary>
    /// Provides how long to wait after setting a high stream profile before starting views.
    /// </summary>
    internal interface IProfileChangeDelay
    {
        /// <summary>
        /// Gets a timespan for how long after a high stream profile has
        /// been set, the high and low views can be started.
        /// </summary>
        TimeSpan Delay { get; }
    }
}

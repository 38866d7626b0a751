/*
 * An integer setting that can also be read or written as a TimeSpan.
 */
using System;

using Common.Settings;

namespace CameraCompanion.Recordings.Playback;

public interface IPlaybackJumpTimeSetting : IReadWriteSetting<int>
{
    TimeSpan TimeSpanValue { get; set; }
}

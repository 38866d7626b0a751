/*
 * Read-only double setting: the frame rate limit for main playback.
 */
using Common.Settings;

namespace CameraCompanion.Media.Streaming
{
    public interface IFrameRateLimitMainPlayback : IReadSetting<double>
    {
    }
}

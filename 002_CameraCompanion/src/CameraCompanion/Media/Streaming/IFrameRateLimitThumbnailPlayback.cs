/*
 * Read-only double setting: the frame rate limit for thumbnail playback.
 */
using Common.Settings;

namespace CameraCompanion.Media.Streaming
{
    public interface IFrameRateLimitThumbnailPlayback : IReadSetting<double>
    {
    }
}

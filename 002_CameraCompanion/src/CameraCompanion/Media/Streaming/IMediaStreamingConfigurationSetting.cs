/*
 * Read-only setting holding the media streaming configuration.
 */
using Common.Settings;

namespace CameraCompanion.Media.Streaming
{
    public interface IMediaStreamingConfigurationSetting : IReadSetting<MediaStreamingConfiguration>
    {
    }
}

/*
 * Read-only connection configuration; ReconnectionTimer reads its value once, when constructed.
 */
using Common.Settings;

namespace CameraCompanion.Media.Video.Private
{
    public interface IConnectionConfigurationSetting : IReadSetting<ConnectionConfiguration>
    {
    }
}

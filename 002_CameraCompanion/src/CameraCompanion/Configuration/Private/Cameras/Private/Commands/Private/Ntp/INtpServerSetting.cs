/*
 * A readable string setting for the NTP server that adds no members.
 */
using Common.Settings;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp
{
    public interface INtpServerSetting : IReadSetting<string>
    {
    }
}

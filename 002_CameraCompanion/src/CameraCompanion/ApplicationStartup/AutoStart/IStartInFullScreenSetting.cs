/*
 * Per-user, per-site boolean setting for starting in full screen.
 */
using Common.Settings;

namespace CameraCompanion.ApplicationStartup.AutoStart
{
    public interface IStartInFullScreenSetting : IUserSiteSetting<bool>
    {
    }
}

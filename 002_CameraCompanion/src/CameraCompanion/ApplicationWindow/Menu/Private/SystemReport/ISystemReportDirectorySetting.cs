/*
 * Per-user string setting, readable and writable, that names the system report folder.
 */
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    public interface ISystemReportDirectorySetting : IUserSetting<string>, IReadWriteSetting<string>
    {
    }
}

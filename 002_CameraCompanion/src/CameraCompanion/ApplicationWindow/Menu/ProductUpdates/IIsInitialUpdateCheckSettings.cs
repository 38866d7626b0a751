/*
 * Read-write application flag; when true, the startup update check runs regardless of timing.
 */
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    public interface IIsInitialUpdateCheckSettings : IApplicationSetting<bool>, IReadWriteSetting<bool>
    {
    }
}

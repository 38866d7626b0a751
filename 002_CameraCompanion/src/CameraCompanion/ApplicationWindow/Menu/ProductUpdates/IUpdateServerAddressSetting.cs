/*
 * Read-only string setting that holds the update server's address.
 */
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    public interface IUpdateServerAddressSetting : IReadSetting<string>
    {
    }
}

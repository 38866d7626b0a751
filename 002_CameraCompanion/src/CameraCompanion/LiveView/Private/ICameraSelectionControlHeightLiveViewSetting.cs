/*
 * Readable, writable user setting: the live view camera selection control's height.
 */
using Common.Settings;

namespace CameraCompanion.LiveView.Private
{
    public interface ICameraSelectionControlHeightLiveViewSetting : IUserSetting<double>, IReadWriteSetting<double>
    {
    }
}

/*
 * User setting, readable and writable: a boolean for stretching full-screen video.
 */
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen
{
    public interface IVideoStretchSetting : IUserSetting<bool>, IReadWriteSetting<bool>
    {
    }
}

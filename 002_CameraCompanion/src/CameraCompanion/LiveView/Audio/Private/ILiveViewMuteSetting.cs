/*
 * User setting, readable and writable: a boolean for muting live view audio.
 */
using Common.Settings;

namespace CameraCompanion.LiveView.Audio.Private
{
    public interface ILiveViewMuteSetting : IUserSetting<bool>, IReadWriteSetting<bool>
    {
    }
}

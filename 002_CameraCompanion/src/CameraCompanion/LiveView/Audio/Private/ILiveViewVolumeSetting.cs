/*
 * User setting, readable and writable, holding the live view volume as an integer.
 */
using Common.Settings;

namespace CameraCompanion.LiveView.Audio.Private
{
    public interface ILiveViewVolumeSetting : IUserSetting<int>, IReadWriteSetting<int>
    {
    }
}

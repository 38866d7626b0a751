/*
 * Readable, writable user-site setting storing the full-screen split configurations as a
 * serializable list.
 */
using CameraCompanion.LiveView.FullScreen.Split;
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen
{
    public interface IFullScreenSplitSetting : IUserSiteSetting<SerializableList<SplitConfiguration>>, IReadWriteSetting<SerializableList<SplitConfiguration>>
    {
    }
}

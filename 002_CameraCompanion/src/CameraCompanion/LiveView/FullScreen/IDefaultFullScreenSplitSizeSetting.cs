/*
 * Readable, writable user-site setting: the default full-screen split sizes as integers.
 */
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen
{
    public interface IDefaultFullScreenSplitSizeSetting : IUserSiteSetting<int[]>, IReadWriteSetting<int[]>
    {
    }
}

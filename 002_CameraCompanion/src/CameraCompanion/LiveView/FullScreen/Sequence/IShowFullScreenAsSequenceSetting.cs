/*
 * Readable, writable boolean user-site setting: whether full screen shows a sequence.
 */
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    public interface IShowFullScreenAsSequenceSetting : IUserSiteSetting<bool>, IReadWriteSetting<bool>
    {
    }
}

/*
 * Readable, writable integer user-site setting: each sequence item's duration.
 */
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    public interface ISequenceItemDurationSetting : IUserSiteSetting<int>, IReadWriteSetting<int>
    {
    }
}

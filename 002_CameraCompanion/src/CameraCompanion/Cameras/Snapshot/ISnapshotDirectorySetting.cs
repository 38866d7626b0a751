/*
 * A read-write per-user string setting that adds no members of its own.
 */
using Common.Settings;

namespace CameraCompanion.Cameras.Snapshot
{
    public interface ISnapshotDirectorySetting : IUserSetting<string>, IReadWriteSetting<string>
    {
    }
}

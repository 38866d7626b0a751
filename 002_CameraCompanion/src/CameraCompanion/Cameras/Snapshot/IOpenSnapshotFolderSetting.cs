/*
 * A boolean application setting that adds no members of its own.
 */
using Common.Settings;

namespace CameraCompanion.Cameras.Snapshot
{
    public interface IOpenSnapshotFolderSetting : IApplicationSetting<bool>
    {
    }
}

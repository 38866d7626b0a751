/*
 * Readable, writable application setting: whether the export folder opens after an export.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    public interface IOpenExportFolderSetting : IApplicationSetting<bool>, IReadWriteSetting<bool>
    {
    }
}

/*
 * Readable, writable user setting: the directory recordings export to.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.Export.Private
{
    public interface IRecordingsDirectorySetting : IUserSetting<string>, IReadWriteSetting<string>
    {
    }
}

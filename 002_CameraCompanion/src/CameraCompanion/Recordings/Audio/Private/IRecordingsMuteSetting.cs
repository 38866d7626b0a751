/*
 * Readable, writable user setting: whether recordings play muted.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.Audio.Private
{
    public interface IRecordingsMuteSetting : IUserSetting<bool>, IReadWriteSetting<bool>
    {
    }
}

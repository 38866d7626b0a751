/*
 * Read-only setting holding the default motion recording buffer durations.
 */
using CameraCompanion.Recordings.ActionRules.Private;
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IDefaultMotionBuffersSetting : IReadSetting<BufferDurationsSerializable>
    {
    }
}

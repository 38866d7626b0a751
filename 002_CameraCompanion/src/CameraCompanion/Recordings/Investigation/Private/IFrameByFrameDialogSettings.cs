/*
 * Readable, writable user setting keeping the frame-by-frame dialog's window properties in
 * serializable form.
 */
using CameraCompanion.Common.UI.ConsistentDialogs;
using Common.Settings;

namespace CameraCompanion.Recordings.Investigation.Private
{
    public interface IFrameByFrameDialogSettings : IUserSetting<WindowPropertiesSerializable>, IReadWriteSetting<WindowPropertiesSerializable>
    {
    }
}

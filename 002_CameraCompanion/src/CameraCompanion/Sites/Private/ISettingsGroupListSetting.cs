/*
 * An application setting holding a serializable list of settings groups; it adds no members.
 */
using Common.Settings;

namespace CameraCompanion.Sites.Private
{
    public interface ISettingsGroupListSetting : IApplicationSetting<SerializableList<SettingsGroupSerializable>>
    {
    }
}

/*
 * Redeclares the shared settings-group interface in this namespace. The base needs global::
 * because here a bare Common would resolve to CameraCompanion.Common.
 */
namespace CameraCompanion.Sites.Private
{
    public interface ICurrentSettingsGroupSetting : global::Common.Settings.ICurrentSettingsGroupSetting
    {
    }
}

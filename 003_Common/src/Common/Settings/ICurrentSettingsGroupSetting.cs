/*
 * An application setting whose value is one serializable settings group.
 */
namespace Common.Settings
{
    public interface ICurrentSettingsGroupSetting : IApplicationSetting<SettingsGroupSerializable>
    {
    }
}

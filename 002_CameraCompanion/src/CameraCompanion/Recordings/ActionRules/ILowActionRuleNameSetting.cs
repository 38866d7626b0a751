/*
 * Read-only string setting: the low-quality action rule's name.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface ILowActionRuleNameSetting : IReadSetting<string>
    {
    }
}

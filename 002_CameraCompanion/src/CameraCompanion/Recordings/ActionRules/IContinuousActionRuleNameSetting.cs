/*
 * Read-only string setting: the continuous recording action rule's name.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IContinuousActionRuleNameSetting : IReadSetting<string>
    {
    }
}

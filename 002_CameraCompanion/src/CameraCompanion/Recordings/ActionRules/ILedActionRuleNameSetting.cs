/*
 * Read-only string: the LED action rule base name, to which LedActionRuleNameBuilder appends a
 * disk id.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface ILedActionRuleNameSetting : IReadSetting<string>
    {
    }
}

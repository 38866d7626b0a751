/*
 * Read-only string setting: the motion recording action rule's name.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IMotionActionRuleNameSetting : IReadSetting<string>
    {
    }
}

/*
 * Read-only string setting: the motion recording action's name.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    public interface IMotionActionNameSetting : IReadSetting<string>
    {
    }
}

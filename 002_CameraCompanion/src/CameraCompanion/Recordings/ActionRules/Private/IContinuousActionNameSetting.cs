/*
 * Read-only string setting: the continuous recording action's name.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    public interface IContinuousActionNameSetting : IReadSetting<string>
    {
    }
}

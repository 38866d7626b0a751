/*
 * Read-only string setting: the low-quality action's name.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    public interface ILowActionNameSetting : IReadSetting<string>
    {
    }
}

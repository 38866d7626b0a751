/*
 * Read-only setting whose value holds the start delay and the check interval.
 */
using Common.Settings;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    public interface IAutomaticCheckForUpdateSettings : IReadSetting<AutomaticCheckForUpdateSettings>
    {
    }
}

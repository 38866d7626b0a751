/*
 * Read-only integer setting that gives the diagnostics logging interval.
 */
using Common.Settings;

namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    public interface IDiagnosticsLoggingIntervalSetting : IReadSetting<int>
    {
    }
}

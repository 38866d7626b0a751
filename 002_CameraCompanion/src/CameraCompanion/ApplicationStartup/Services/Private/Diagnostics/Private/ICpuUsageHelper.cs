/*
 * Reads system-wide times and the current process's times for CPU usage calculations.
 */
namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal interface ICpuUsageHelper
    {
        SystemTimingInfo GetSystemTimes();
        ProcessTimingInfo GetCurrentProcessTimeInfo();
    }
}

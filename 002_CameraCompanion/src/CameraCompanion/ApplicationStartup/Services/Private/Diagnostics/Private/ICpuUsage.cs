/*
 * Computes CPU usage for one call from the history of earlier calls.
 */
namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal interface ICpuUsage
    {
        CpuUsageCallInfo GetCpuUsage(CpuUsageCallHistory callHistory);
    }
}

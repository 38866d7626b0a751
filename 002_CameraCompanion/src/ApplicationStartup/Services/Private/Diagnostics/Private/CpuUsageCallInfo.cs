/*
 * Pairs one CpuUsage call's load result, null when no load could be computed, with the history to
 * pass into the next call.
 */
namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics.Private
{
    internal class CpuUsageCallInfo
    {
        public CpuUsageCallInfo(CpuUsageCallResult result, CpuUsageCallHistory history)
        {
            Result = result;
            CallHistory = history;
        }
        
        public CpuUsageCallResult Result { get; private set; }
        public CpuUsageCallHistory CallHistory { get; private set; }
    }
}

/*
 * Contract with one bool query, IsAutomaticallyAdjustClockForDstEnabled.
 */
namespace Common.OS
{
    public interface IRegistryHelper
    {
        bool IsAutomaticallyAdjustClockForDstEnabled();
    }
}

/*
 * Decides whether a host string found by discovery may be reported.
 */
namespace CameraCompanion.Devices.Discovery.Private
{
    internal interface IAddressRangeFilter
    {
        bool IsAllowed(string address);
    }
}

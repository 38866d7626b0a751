/*
 * Chooses the search scope: every device, or only the maker's devices.
 */
namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery
{
    public enum SearchOption
    {
        AllDevices,
        TelvonexDevices
    }
}

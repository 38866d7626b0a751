// Stand-in for the maker's library Telvonex.Vapix: the state of a device's disk.
namespace Telvonex.Vapix.Disks
{
    public enum DiskConnectionStatus
    {
        Unknown,
        OK,
        Connected,
        Mounted,
        Unmounted,
        NotMounted,
        Registered,
        Exported,
        Failed,
        NoSdCard,
        NotFormatted,
        BadFilesystem,
        Removed,
        Change
    }
}

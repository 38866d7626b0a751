// Stand-in for the maker's library Telvonex.Vapix: the state of a device's disk.
// A mounted disk is the one the program records to: the storage preparation waits for Mounted and the camera configuration
// counts a Connected disk as working, so the two names are one state (a camera reports "mounted" for a working SD card and
// for a working network share); the storage dialog's SD card and network share parts name that state Available and Active.
// Ok is OK, which no camera of the played network reports.
namespace Telvonex.Vapix.Disks
{
    public enum DiskConnectionStatus
    {
        Unknown,
        OK,
        Ok = OK,
        Connected,
        Mounted = Connected,
        Available = Connected,
        Active = Connected,
        Unavailable,
        UknownError,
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

// Stand-in for the maker's library Telvonex.Vapix: the file system of a device's disk.
namespace Telvonex.Vapix.Disks
{
    public enum DiskFileSystem
    {
        Unknown,
        Ext4,
        Fat32,
        Vfat,
        ExFat
    }
}

using Telvonex.Core.Contracts;
using Telvonex.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Private
{
    internal static class DiskExtensions
    {
        /// <summary>
        /// Gets whether the disk is assignable to cameras.
        /// </summary>
        /// <param name="disk">The disk to assign.</param>
        /// <returns><c>True</c> if the disk is an assignable SD card; otherwise <c>false</c>.</returns>
        public static bool IsAssignableSDCard(this Disk disk)
        {
            Parameter.RequiresNotNull(disk, "disk");

            // Only SD cards count, and only in the Registered, Exported or Unmounted states; any
            // other status makes the disk unassignable.
            return disk.IsSDCard && (disk.Status == DiskConnectionStatus.Registered || disk.Status == DiskConnectionStatus.Exported || disk.Status == DiskConnectionStatus.Unmounted);
        }
    }
}

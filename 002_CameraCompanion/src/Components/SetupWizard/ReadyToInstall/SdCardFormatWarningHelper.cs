using Telvonex.Vapix.Disks;

namespace CameraCompanion.Components.SetupWizard.ReadyToInstall
{
    /// <summary>
    /// The install formats an SD card to ext4 when it has another file system (FAT32, exFAT): that loses what it holds.
    /// </summary>
    public class SdCardFormatWarningHelper : ISdCardFormatWarningHelper
    {
        public bool ShouldDisplayFormatWarning(Disk disk)
        {
            return disk != null && disk.IsSDCard && (disk.FileSystem == DiskFileSystem.Fat32 || disk.FileSystem == DiskFileSystem.ExFat);
        }

        public bool IsSdCardEmpty(Disk disk)
        {
            return disk != null && disk.FreeSize >= disk.TotalSize;
        }
    }
}

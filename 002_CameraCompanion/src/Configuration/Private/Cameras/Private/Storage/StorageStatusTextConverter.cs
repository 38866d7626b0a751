/*
 * Turns disk state and disk size into display text for the storage dialog. GetStatusText checks a
 * disk's conditions in a fixed order and returns the text of the first one that holds. For disks
 * that are not connected, it falls back to GetDiskStatusText. FormatStorageSize picks gigabyte or
 * terabyte wording by size.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.Vapix.Disks;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    internal static class StorageStatusTextConverter
    {
        private const double GigaToTeraDivider = 1000;
        private const int TerabyteThreshold = 100;

        public static string GetStatusText(Disk disk)
        {
            Parameter.RequiresNotNull(disk);

            // The order decides which problem is reported: a connected SD card that is both full
            // and not Ext4 reports full, and read-only outranks both.
            if (disk.Status != DiskConnectionStatus.Connected)
            {
                return GetDiskStatusText(disk.Status);
            }

            if (disk.IsDiskReadOnly)
            {
                return Resources.StorageDialogViewModel_StatusDiskReadOnly;
            }

            if (disk.IsDiskLocked)
            {
                return Resources.StorageDialogViewModel_StatusDiskLocked;
            }

            if (disk.IsDiskFull)
            {
                return Resources.StorageDialogViewModel_StatusDiskFull;
            }

            // Only SD cards are checked for the Ext4 file system; other disks pass with any file
            // system.
            if (disk.IsSDCard && disk.FileSystem != DiskFileSystem.Ext4)
            {
                return Resources.StorageDialogViewModel_StatusDiskWrongFileSystem;
            }

            return Resources.StorageDialogViewModel_DiskStatusOk;
        }

        /// <summary>
        /// For example, 100 yields the GB text with 100, while 250 yields the TB text with 250 /
        /// 1000 = 0.25, as a double.
        /// </summary>
        public static string FormatStorageSize(long sizeInGb)
        {
            // Show gigabytes up to 100 GB and show terabytes for storage larger than 100 GB.
            return sizeInGb <= TerabyteThreshold ?
                Resources.StorageDialog_StorageSizeGB.FormatUI(sizeInGb) :
                Resources.StorageDialog_StorageSizeTB.FormatUI(sizeInGb / GigaToTeraDivider);
        }

        private static string GetDiskStatusText(DiskConnectionStatus status)
        {
            switch (status)
            {
                case DiskConnectionStatus.UknownError:
                    return Resources.StorageDialogViewModel_DiskStatusUknownError;
                case DiskConnectionStatus.Ok:
                    return Resources.StorageDialogViewModel_DiskStatusOk;
                case DiskConnectionStatus.Connected:
                    return Resources.StorageDialogViewModel_DiskStatusConnected;
                case DiskConnectionStatus.NoSdCard:
                    return Resources.StorageDialogViewModel_DiskStatusNoSdCard;
                case DiskConnectionStatus.Failed:
                    return Resources.StorageDialogViewModel_DiskStatusFailed;
                default:
                    // Any enum value not handled above throws rather than returning text.
                    throw Asserter.FailException("Unknown disk connection status: {0}", status);
            }
        }
    }
}

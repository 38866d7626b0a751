/*
 * Builds the full path for a camera snapshot JPEG. The file name comes from the camera name and a
 * timestamp, which is either given or the current local time. The directory comes from the
 * snapshot-directory setting with invalid characters removed. That directory is created if needed
 * before the combined path is returned.
 */
using Telvonex.Core.Contracts;
using Core.Components.Settings;
using Services.Components.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;

namespace CameraCompanion.Components.Snapshot
{
    public class SnapshotFileNamer : ISnapshotFileNamer
    {
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly ITimeSource timeSource;
        private readonly ISnapshotDirectorySetting snapshotDirectorySetting;

        public SnapshotFileNamer(IFileSystemOperations fileSystemOperations, ITimeSource timeSource, ISnapshotDirectorySetting snapshotDirectorySetting)
        {
            this.fileSystemOperations = fileSystemOperations;
            this.timeSource = timeSource;
            this.snapshotDirectorySetting = snapshotDirectorySetting;
        }

        public string CreateSnapshotFilePath(string cameraName, DateTime? snapshotTime = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(cameraName, "cameraName");
            // A null snapshotTime falls back to the time source's local time, so callers may omit
            // it.
            var fileName = fileSystemOperations.GetTimestampedFileName(cameraName, snapshotTime ?? timeSource.GetLocalTime(), ".jpg");
            var directoryPath = CleanPathName(snapshotDirectorySetting.Value);
            // This is a side effect of naming, so the returned path always points into an existing
            // directory.
            fileSystemOperations.CreateDirectoryIfNotExists(directoryPath);
            return Path.Combine(directoryPath, fileName);
        }

        private static string CleanPathName(string directoryPath)
        {
            var invalidPathChars = new List<char>(Path.GetInvalidPathChars());
            // The wildcards '*' and '?' are added to the framework's invalid path characters so
            // they are stripped as well.
            invalidPathChars.AddRange(new[] { '*', '?' });
            foreach (var invalidChar in invalidPathChars)
            {
                // Characters are deleted rather than substituted, so "C:\Snap*shots?" becomes
                // "C:\Snapshots".
                directoryPath = directoryPath.Replace(invalidChar.ToString(), string.Empty);
            }
            return directoryPath;
        }
    }
}

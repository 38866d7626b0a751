/*
 * Builds the full path for a new snapshot file: a timestamped .jpg name derived from the camera
 * name, inside the configured snapshot directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telvonex.Core.Contracts;
using Common.FileSystem;
using CameraCompanion.Components.Snapshot;

namespace CameraCompanion.Cameras.Snapshot
{
    class SnapshotFileNamer : ISnapshotFileNamer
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
            // Rejects a null, empty or whitespace camera name before any file system work happens.
            Parameter.RequiresNotNullOrWhiteSpace(cameraName);

            // Without an explicit time, the name is stamped with the current local time from the
            // time source.
            string fileName = fileSystemOperations.GetTimestampedFileName(cameraName, snapshotTime ?? timeSource.GetLocalTime(), ".jpg");
            // The configured directory is cleaned before use, so a stray invalid character in the
            // setting does not break directory creation or Path.Combine.
            string path = CleanPathName(snapshotDirectorySetting.Value);

            // Side effect: the directory is created here, so the returned path is ready to write
            // to.
            fileSystemOperations.CreateDirectoryIfNotExists(path);

            return System.IO.Path.Combine(path, fileName);
        }

        private static string CleanPathName(string directoryPath)
        {
            // Wildcards are added to the framework's invalid path characters. For example, a
            // setting of C:\Snap*shots? becomes C:\Snapshots.
            IEnumerable<char> invalidPathChars = new List<char>(System.IO.Path.GetInvalidPathChars()) { '*', '?' };

            foreach (char c in invalidPathChars)
            {
                directoryPath = directoryPath.Replace(c.ToString(), string.Empty);
            }
            return directoryPath;
        }
    }
}

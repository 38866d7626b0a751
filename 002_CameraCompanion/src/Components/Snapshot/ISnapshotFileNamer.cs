/*
 * Builds a snapshot file path from a camera name and an optional time.
 */
using System;

namespace CameraCompanion.Components.Snapshot
{
    public interface ISnapshotFileNamer
    {
        string CreateSnapshotFilePath(string cameraName, DateTime? snapshotTime = null);
    }
}

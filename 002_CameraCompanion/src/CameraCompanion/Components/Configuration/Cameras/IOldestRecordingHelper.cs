using System;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// Logic for determining how much time has passed since the oldest recording.
    /// </summary>
    public interface IOldestRecordingHelper
    {
        /// <summary>
        /// Returns a full sentence of the oldest recording where the time relation is based on the current time.
        /// </summary>
        /// <param name="oldestRecording">Holds the timestamp of the oldest recording, or null if not present.</param>
        /// <returns>A string describing the local or relative time of the oldest recording.</returns>
        string GetOldestRecordingString(DateTime? oldestRecording);
    }
}

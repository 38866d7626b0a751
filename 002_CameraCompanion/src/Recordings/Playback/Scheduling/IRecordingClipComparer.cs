using System.Collections.Generic;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// Orders recording clips for scheduling: by start time, then best quality and priority first.
    /// </summary>
    internal interface IRecordingClipComparer : IComparer<RecordingClip>
    {
    }
}

using System;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// Tells that a recording schedule of the playback was triggered. The playback service's event declares it; its members
    /// (camera, clip, trigger) come with the recordings' playback scheduling, which raises it.
    /// </summary>
    public class ScheduleTriggeredEventArgs : EventArgs
    {
    }
}

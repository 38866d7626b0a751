using System;

namespace CameraCompanion.Recordings.Schedules
{
    /// <summary>
    /// Represents a custom edit of a schedule 
    /// </summary>
    internal class ScheduleEdit
    {
        /// <summary>
        /// ID of schedule to replace
        /// </summary>
        public string OldId { get; set; }

        /// <summary>
        /// ID of new schedule
        /// </summary>
        public string NewId { get; set; }

        /// <summary>
        /// Time of edit
        /// </summary>
        public DateTime EditTimestamp { get; set; }
    }
}

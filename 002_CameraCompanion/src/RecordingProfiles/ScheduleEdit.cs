using System;
using System.Windows;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    /// <summary>
    /// Data used when accessing the ScheduleEdit dialog
    /// </summary>
    public class ScheduleEdit
    {
        /// <summary>
        /// Gets or sets the id of the recording template being edited, an empty Guid if creating new
        /// </summary>
        public string OldId { get; set; }

        /// <summary>
        /// Gets or sets the id of the recording template being created
        /// </summary>
        public string NewId { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of the resume call to configuration, to verify that the requester is current
        /// </summary>
        public DateTime EditTimestamp { get; set; }
    }
}

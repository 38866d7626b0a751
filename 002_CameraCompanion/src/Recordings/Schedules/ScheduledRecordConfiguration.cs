using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Recordings.Schedules
{
    /// <summary>
    /// How a camera records, as its recording rule says: continuous or on motion, to which disk, with which stream
    /// profile, in which schedules and with which buffers.
    /// </summary>
    public class ScheduledRecordConfiguration
    {
        public ScheduledRecordConfiguration(RecordingType recordingType, string storageId, bool isEnabled, string streamProfileName,
            IList<string> activeScheduleIds, int preBuffer, int postBuffer, IList<EventDescription> conditionDescriptions = null)
        {
            RecordingType = recordingType;
            StorageId = storageId;
            IsEnabled = isEnabled;
            StreamProfileName = streamProfileName;
            ActiveScheduleIds = new ReadOnlyCollection<string>((activeScheduleIds ?? new string[0]).ToList());
            PreBuffer = preBuffer;
            PostBuffer = postBuffer;
            ConditionDescriptions = conditionDescriptions;
        }

        public RecordingType RecordingType { get; private set; }

        /// <summary>The disk id the camera records to.</summary>
        public string StorageId { get; private set; }

        public bool IsEnabled { get; private set; }

        public string StreamProfileName { get; private set; }

        /// <summary>The schedules the rule runs in; none: always.</summary>
        public ReadOnlyCollection<string> ActiveScheduleIds { get; private set; }

        /// <summary>Milliseconds before the event.</summary>
        public int PreBuffer { get; private set; }

        /// <summary>Milliseconds after the event.</summary>
        public int PostBuffer { get; private set; }

        /// <summary>The rule's conditions as the camera has them (a custom trigger keeps them); null when not read from a camera.</summary>
        public IList<EventDescription> ConditionDescriptions { get; private set; }
    }
}

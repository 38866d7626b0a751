/*
 * Describes one camera recording setup: its recording type, stream profile, storage, schedules,
 * motion window, pre/post buffers and action rules. It is built once through the constructor and
 * is read-only afterwards. The extension methods group recording types so callers can branch on
 * them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telvonex.Core.Contracts;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Recordings.Schedules;
using Telvonex.Vapix.ActionRules;

namespace CameraCompanion.Recordings.ActionRules
{
    public static class RecordingTypeExtensions
    {
        /// <summary>
        /// True for the three video-motion types and for PirMotion and CustomTrigger; every other
        /// RecordingType gives false.
        /// </summary>
        public static bool IsMotionOrCustomType(this RecordingType source) =>
            source == RecordingType.Vmd3 ||
            source == RecordingType.Vmd2 ||
            source == RecordingType.VideoMotion ||
            source == RecordingType.PirMotion ||
            source == RecordingType.CustomTrigger;

        /// <summary>
        /// A strict subset of IsMotionOrCustomType: PirMotion and CustomTrigger are left out.
        /// </summary>
        public static bool IsVideoMotionType(this RecordingType source) =>
            source == RecordingType.Vmd3 ||
            source == RecordingType.Vmd2 ||
            source == RecordingType.VideoMotion;
    }

    public class CameraRecordConfiguration
    {
        /// <summary>
        /// Only profile and the two buffers are checked. A null schedules or activeScheduleIds
        /// leaves the matching property null, not empty. ReadOnlyCollection wraps the list it is
        /// given without copying it, so later changes the caller makes to that list still show
        /// through.
        /// </summary>
        public CameraRecordConfiguration(RecordingType type, StreamProfile profile, string storageId, 
            bool isEnabled, IList<WeeklySchedule> schedules, MotionDetectionWindow motionDetectionWindow, 
            IList<string> activeScheduleIds = null, int preBuffer = 0, int postBuffer = 0,
            IEnumerable<EventDescription> conditionDescriptions = null,
            IEnumerable<string> enabledActionRuleNames = null)
        {
            Parameter.RequiresNotNull(profile, nameof(profile));
            // Zero is allowed for both buffers, and it is also the default when they are not
            // passed.
            Parameter.Requires(preBuffer >= 0, "preBuffer must not be a negative number");
            Parameter.Requires(postBuffer >= 0, "postBuffer must not be a negative number");

            RecordingType = type;
            StreamProfile = profile;
            StorageId = storageId;
            if (schedules != null) this.Schedules = new ReadOnlyCollection<WeeklySchedule>(schedules);
            if (activeScheduleIds != null) ActiveScheduleIds = new ReadOnlyCollection<string>(activeScheduleIds);
            IsEnabled = isEnabled;
            MotionDetectionWindow = motionDetectionWindow;
            // The enabled rule names and condition descriptions are stored as given, so they may
            // be null.
            EnabledActionRuleNames = enabledActionRuleNames;
            PreBuffer = preBuffer;
            PostBuffer = postBuffer;
            ConditionDescriptions = conditionDescriptions;
        }

        public RecordingType RecordingType { get; private set; }
        public StreamProfile StreamProfile { get; private set; }
        public ReadOnlyCollection<WeeklySchedule> Schedules { get; private set; }
        public ReadOnlyCollection<string> ActiveScheduleIds { get; private set; }
        public bool IsEnabled { get; private set; }
        public int PreBuffer { get; private set; }
        public int PostBuffer { get; private set; }
        public IEnumerable<EventDescription> ConditionDescriptions { get; private set; }
        public string StorageId { get; private set; }
        public MotionDetectionWindow MotionDetectionWindow { get; private set; }
        
        /// <summary>
        /// The list of applied Action Rule for this configurable recording.
        /// </summary>
        public IEnumerable<string> EnabledActionRuleNames { get; private set; }
    }
}

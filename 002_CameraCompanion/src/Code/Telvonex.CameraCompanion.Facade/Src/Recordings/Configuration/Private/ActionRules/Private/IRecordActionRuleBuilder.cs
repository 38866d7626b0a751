/*
 * Builds one recording action rule for a camera. It uses the camera's available event topics,
 * supported action templates, recording type, disk id, stream profile and enabled state. Optional
 * inputs are pre- and post-buffers (default 0), a schedule id, a motion window id and existing
 * condition descriptions.
 */
using System.Collections.Generic;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.ActionRules.Events;
using CameraCompanion.Cameras;
using Telvonex.Vapix;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Recordings.ActionRules
{
    internal interface IRecordActionRuleBuilder
    {
        ActionRule CreateActionRule(VapixCamera device, IEnumerable<Topic> availableConditions,
            IEnumerable<string> supportedActionTemplates, RecordingType recordingType, string diskId,
            string streamProfileName, bool isEnabled, int preBuffer = 0, int postBuffer = 0,
            string scheduleId = null, string motionDetectionWindowId = null,
            IEnumerable<EventDescription> currentConditionDescriptions = null);
    }
}

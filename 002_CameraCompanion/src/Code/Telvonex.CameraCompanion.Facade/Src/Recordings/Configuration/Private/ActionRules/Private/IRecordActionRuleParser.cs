/*
 * Reads recording settings back from action rules. It parses the continuous and motion schedules
 * for one video source, identified by its index and whether the device has multiple ports or
 * views, and the stream profile name that a rule uses.
 */
using System.Collections.Generic;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IRecordActionRuleParser
    {
        ScheduledRecordConfiguration ParseContinuousActionRule(IEnumerable<ActionRule> actionRules,
            int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        ScheduledRecordConfiguration ParseMotionActionRule(IEnumerable<ActionRule> actionRules,
            int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice);

        string ParseActionRuleStreamProfileName(ActionRule actionRule);
    }
}

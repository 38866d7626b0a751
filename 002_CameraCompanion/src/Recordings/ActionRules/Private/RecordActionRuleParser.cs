/*
 * Turns the action rules read from a camera into a ScheduledRecordConfiguration for one video
 * source, one for continuous recording and one for motion-triggered recording. Each public parse
 * method asks the injected name builder for the expected rule name and keeps every rule whose name
 * matches, ignoring case. It then reads the storage, enabled flag, stream profile, schedules and
 * buffers from those rules through private helpers. Values come from the first matching action of
 * a supported record type, so the order of the incoming rules decides which rule wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.ActionRules.Actions;
using Telvonex.Vapix.ActionRules.Actions.V1;
using Telvonex.Vapix.ActionRules.Actions.V2;
using CameraCompanion.Recordings.Schedules;


namespace CameraCompanion.Recordings.ActionRules.Private
{
    /// <summary>
    /// Holds no state apart from the name builder, so one instance can parse any number of rule
    /// lists.
    /// </summary>
    internal class RecordActionRuleParser : IRecordActionRuleParser
    {
        /// <summary>
        /// Separates an option key from its value inside a stream options string.
        /// </summary>
        private const char EqualSign = '=';
        /// <summary>
        /// Separates the options inside a stream options string.
        /// </summary>
        private const char AmpersandSign = '&';

        private readonly IRecordActionRuleNameBuilder actionRuleNameBuilder;

        public RecordActionRuleParser(IRecordActionRuleNameBuilder actionRuleNameBuilder)
        {
            this.actionRuleNameBuilder = actionRuleNameBuilder;
        }

        /// <summary>
        /// Returns null when no rule carries the continuous rule name for this source; otherwise
        /// every rule with that name feeds the helpers below.
        /// </summary>
        public ScheduledRecordConfiguration ParseContinuousActionRule(IEnumerable<ActionRule> actionRules, int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var actionRuleName = actionRuleNameBuilder.GetContinuousActionRuleName(videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);

            // ToList keeps the filter from running again in each helper that enumerates the rules.
            var recordingActionRules =
                actionRules.Where(rule => actionRuleName.Equals(rule.Name, StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (recordingActionRules.Any())
            {
                return new ScheduledRecordConfiguration(
                    RecordingType.Continuous,
                    ParseActionRuleStorageId(recordingActionRules),
                    ParseActionRuleIsEnabled(recordingActionRules),
                    ParseActionRuleStreamProfileName(recordingActionRules),
                    ParseActionRuleSchedules(recordingActionRules),
                    ParseActionRulePreBuffer(recordingActionRules),
                    ParseActionRulePostBuffer(recordingActionRules));
            }
            return null;
        }

        /// <summary>
        /// Same name matching as the continuous case, but the recording type is inferred from the
        /// rules' conditions, and null is returned when nothing matches.
        /// </summary>
        public ScheduledRecordConfiguration ParseMotionActionRule(IEnumerable<ActionRule> actionRules, int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            var actionRuleName = actionRuleNameBuilder.GetMotionActionRuleName(videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice);

            var recordingActionRules =
                actionRules.Where(rule => actionRuleName.Equals(rule.Name, StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (recordingActionRules.Any())
            {
                var recordingType = GetMotionRecordingType(recordingActionRules);
                // Only the first matching rule's condition descriptions are passed on, even though
                // the recording type is inferred from the conditions of all matching rules.
                IList<EventDescription> conditionDescriptions = recordingActionRules.First().ConditionDescriptions;
                return new ScheduledRecordConfiguration(
                    recordingType,
                    ParseActionRuleStorageId(
                    recordingActionRules),
                    ParseActionRuleIsEnabled(
                    recordingActionRules),
                    ParseActionRuleStreamProfileName(recordingActionRules),
                    ParseActionRuleSchedules(recordingActionRules),
                    ParseActionRulePreBuffer(recordingActionRules),
                    ParseActionRulePostBuffer(recordingActionRules), conditionDescriptions);
            }
            return null;
        }

        /// <summary>
        /// Wraps one rule in an array so the same lookup serves a single rule.
        /// </summary>
        public string ParseActionRuleStreamProfileName(ActionRule actionRule)
        {
            return ParseActionRuleStreamProfileName(new[] { actionRule });
        }

        /// <summary>
        /// The checks run in priority order, so a rule set that has both a PIR condition and a VMD3
        /// condition yields PirMotion. A set with none of the four known motion conditions is
        /// treated as CustomTrigger.
        /// </summary>
        private static RecordingType GetMotionRecordingType(IEnumerable<ActionRule> recordingActionRules)
        {
            if (HasPirConditionDescription(recordingActionRules))
            {
                return RecordingType.PirMotion;
            }

            if (HasVideoMotionDetection2ConditionDescription(recordingActionRules))
            {
                return RecordingType.Vmd2;
            }

            if (HasVideoMotionDetection3ConditionDescription(recordingActionRules))
            {
                return RecordingType.Vmd3;
            }

            if (!HasVideoMotionConditionDescription(recordingActionRules))
            {
                return RecordingType.CustomTrigger;
            }
            return RecordingType.VideoMotion;
        }

        private static bool HasVideoMotionDetection2ConditionDescription(IEnumerable<ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsVideoMotionDetection2);
        }

        private static bool HasVideoMotionDetection3ConditionDescription(IEnumerable<ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsVideoMotionDetection3);
        }

        private static bool HasPirConditionDescription(IEnumerable<ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsPirMotionDetection);
        }

        private static bool HasVideoMotionConditionDescription(IEnumerable<ActionRule> recordingActionRules)
        {
            return recordingActionRules.SelectMany(actionRule => actionRule.ConditionDescriptions)
                .Any(RuleConditionApi.IsVideoMotion);
        }

        /// <summary>
        /// For each rule that has schedules, only its first schedule id is kept, and rules without
        /// schedules are dropped. For example, rules with [A, B], [] and [C] give [A, C].
        /// </summary>
        private static IList<string> ParseActionRuleSchedules(IEnumerable<ActionRule> actionRules)
        {
            return actionRules.Where(actionRule => actionRule.ScheduleIds.Any())
                .Select(actionRule => actionRule.ScheduleIds.FirstOrDefault()).ToList();
        }

        /// <summary>
        /// V1 actions are listed before V2 unlimited ones, so a V1 storage id wins when both exist.
        /// Fixed V2 actions are not read here, and null is returned when no supported action
        /// exists.
        /// </summary>
        private static string ParseActionRuleStorageId(IEnumerable<ActionRule> actionRules)
        {
            var v1Options = actionRules.Select(actionRule => actionRule.Action)
                .OfType<RecordToLocalStorage>()
                .Select(action => action.StorageId);

            var v2UnlimitedOptions = actionRules.Select(actionRule => actionRule.Action)
                .OfType<RecordToLocalStorageUnlimited>()
                .Select(action => action.StorageId);

            return v1Options.Concat(v2UnlimitedOptions)
                .FirstOrDefault();
        }

        /// <summary>
        /// Takes the flag of the first rule only. An empty list would give false, but the public
        /// callers only pass non-empty lists.
        /// </summary>
        private static bool ParseActionRuleIsEnabled(IEnumerable<ActionRule> actionRules)
        {
            return actionRules.Select(actionRule => actionRule.IsEnabled).FirstOrDefault();
        }

        private static int ParseActionRulePreBuffer(IEnumerable<ActionRule> actionRules)
        {
            // Materialises the rules once because they are enumerated by two separate queries
            // below.
            actionRules = actionRules.ToList();
            var v1Options = actionRules.Select(actionRule => actionRule.Action)
                .OfType<RecordToLocalStorage>()
                .Select(action => action.PreBuffer);

            var v2UnlimitedOptions = actionRules.Select(actionRule => actionRule.Action)
                .OfType<RecordToLocalStorageUnlimited>()
                .Select(action => action.PreBuffer);

            // Falls back to 0 when no V1 or unlimited V2 action is present.
            return v1Options.Concat(v2UnlimitedOptions)
                .FirstOrDefault();
        }

        private static int ParseActionRulePostBuffer(IEnumerable<ActionRule> actionRules)
        {
            actionRules = actionRules.ToList();
            var v1Options = actionRules.Select(actionRule => actionRule.Action)
                .OfType<RecordToLocalStorage>()
                .Select(action => action.PostBuffer);

            var v2UnlimitedOptions = actionRules.Select(actionRule => actionRule.Action)
                .OfType<RecordToLocalStorageUnlimited>()
                .Select(action => action.PostBuffer);

            // Same ordering and 0 fallback as the pre-buffer lookup.
            return v1Options.Concat(v2UnlimitedOptions)
                .FirstOrDefault();
        }

        /// <summary>
        /// Unlike the storage and buffer lookups, this also reads V2 fixed actions, searching V1
        /// first, then unlimited, then fixed.
        /// </summary>
        private static string ParseActionRuleStreamProfileName(IEnumerable<ActionRule> actionRules)
        {
            var v1Options = actionRules.Select(actionRule => actionRule.Action)
            .OfType<RecordToLocalStorage>()
            .Select(action => action.StreamOptions);

            var v2UnlimitedOptions = actionRules.Select(actionRule => actionRule.Action)
            .OfType<RecordToLocalStorageUnlimited>()
            .Select(action => action.StreamOptions);

            var v2FixedOptions = actionRules.Select(actionRule => actionRule.Action)
            .OfType<RecordToLocalStorageFixed>()
            .Select(action => action.StreamOptions);

            // Only option strings that contain the literal, case-sensitive text "streamprofile"
            // are scanned, and the first matching entry returns at once. For example,
            // "resolution=640x480&streamprofile=Night" splits on '&', and the entry
            // "streamprofile=Night" yields "Night".
            foreach (var options in v1Options.Concat(v2UnlimitedOptions).Concat(v2FixedOptions).Where(options => options != null && options.Contains("streamprofile")))
            {
                foreach (var option in options.Split(AmpersandSign))
                {
                    // The check on the full "streamprofile=" prefix ensures that a key that merely
                    // contains the text is not taken as the profile entry.
                    if (option.StartsWith("streamprofile=", StringComparison.Ordinal))
                    {
                        return option.Split(EqualSign).Last();
                    }
                }
            }

            return v2UnlimitedOptions.FirstOrDefault();
        }
    }
}

/*
 * Builds a device action rule that records a camera stream to a local storage disk.
 * CreateActionRule picks a record action from the templates the device supports and gathers
 * storage-state conditions through the condition service. It puts a trigger condition chosen by
 * recording type at the head of that list and names the rule through the injected name builder.
 * BuildStreamOptions supplies the stream string that both record actions take, and an optional
 * schedule id becomes a one-entry schedule list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.ActionRules.Actions;
using Telvonex.Vapix.ActionRules.Actions.V1;
using Telvonex.Vapix.ActionRules.Actions.V2;
using Telvonex.Vapix.ActionRules.Events;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.ActionRules.Private
{
	internal class RecordActionRuleBuilder : IRecordActionRuleBuilder
	{
		#region Private Fields

		private const char EqualSign = '=';
		private readonly IRecordActionRuleNameBuilder actionRuleNameBuilder;
		private readonly IRuleConditionExistService ruleConditionExistService;

		#endregion

		#region Constructors and Destructors

		public RecordActionRuleBuilder(IRecordActionRuleNameBuilder actionRuleNameBuilder, IRuleConditionExistService ruleConditionExistService)
		{
			this.actionRuleNameBuilder = actionRuleNameBuilder;
			this.ruleConditionExistService = ruleConditionExistService;
		}

		#endregion

		#region IRecordActionRuleBuilder Members

		/// <summary>
		/// Disk id and stream profile must be non-null, and both buffers must be zero or more. The
		/// defaults leave both buffers at 0 and give the rule no schedule, motion window or custom
		/// conditions.
		/// </summary>
		public ActionRule CreateActionRule(
			VapixCamera device,
			IEnumerable<Topic> availableConditions,
			IEnumerable<string> supportedActionTemplates,
			RecordingType recordingType,
			string diskId,
			string streamProfileName,
			bool isEnabled,
			int preBuffer = 0,
			int postBuffer = 0,
			string scheduleId = null,
			string motionDetectionWindowId = null,
			IEnumerable<EventDescription> currentConditionDescriptions = null)
		{
			Parameter.RequiresNotNull(diskId);
			Parameter.RequiresNotNull(streamProfileName);
			Parameter.Requires(preBuffer >= 0, "preBuffer must not be a negative number");
			Parameter.Requires(postBuffer >= 0, "postBuffer must not be a negative number");

			Action action;
			// RecordToLocalStorage wins when both templates are listed, and the unlimited variant
			// is used only when it is absent. A device that lists neither gets a VapixException
			// before any condition is built. GetActionName throws first for a recording type that
			// is neither continuous nor motion or custom.
			if (supportedActionTemplates.Contains(RecordToLocalStorage.TemplateId))
			{
				action = new RecordToLocalStorage(actionRuleNameBuilder.GetActionName(recordingType), BuildStreamOptions(device, streamProfileName), preBuffer, postBuffer, true, diskId);
			}
			else if (supportedActionTemplates.Contains(RecordToLocalStorageUnlimited.TemplateId))
			{
				action = new RecordToLocalStorageUnlimited(actionRuleNameBuilder.GetActionName(recordingType), BuildStreamOptions(device, streamProfileName), preBuffer, postBuffer, diskId);
			}
			else
			{
				throw new Telvonex.Vapix.VapixException("Device does not support record actions");
			}
		    
            // Storage conditions are built for every type, so a missing storage event throws even
            // when CustomTrigger later replaces them. For Continuous, these storage conditions are
            // the whole condition list.
            IList<EventDescription> conditions = CreateStorageConditions(diskId, availableConditions);

			switch (recordingType)
			{
				case RecordingType.VideoMotion:
					conditions.Insert(0, RuleConditionApi.VideoMotionDetectionEvent(motionDetectionWindowId));
					break;
				case RecordingType.PirMotion:
					conditions.Insert(0, RuleConditionApi.PirMotionDetectionEvent());
					break;
				case RecordingType.Vmd2:
					conditions.Insert(0, RuleConditionApi.VideoMotionDetection2Event());
					break;
				case RecordingType.Vmd3:
					// Vmd3 watches the camera's own source index only on devices with multiple
					// ports but not multiple views; every other device uses source 0.
					int videoSourceIndex = device.IsMultiplePortButNotMultipleView ? device.VideoSourceIndex : 0;
					conditions.Insert(0, RuleConditionApi.VideoMotionDetection3Event(videoSourceIndex));
					break;
				case RecordingType.CustomTrigger:
					// A CustomTrigger with no current descriptions keeps just the storage
					// conditions. When descriptions are given, they replace the storage conditions
					// entirely and no trigger is inserted.
					if (currentConditionDescriptions != null)
					{
						conditions = currentConditionDescriptions.ToList();
					}
					break;
			}

			string actionRuleName = GetActionRuleName(device, recordingType);

			IList<string> schedules = null;
			if (scheduleId != null)
			{
				schedules = new List<string> { scheduleId };
			}

			return new ActionRule(actionRuleName, isEnabled, action, null, null, null, conditions, schedules);
		}
		#endregion

		#region Private Methods

		private string GetActionRuleName(VapixCamera device, RecordingType recordingType)
		{
			if (recordingType == RecordingType.Continuous)
			{
				return actionRuleNameBuilder.GetContinuousActionRuleName(device);
			}

			if (recordingType.IsMotionOrCustomType())
			{
				return actionRuleNameBuilder.GetMotionActionRuleName(device);
			}

			throw new InvalidEnumArgumentException("recordingType", (int)recordingType, typeof(RecordingType));
		}

		/// <summary>
		/// A supported disruption event is used on its own. Otherwise each supported available,
		/// locked and full event is added in that order, available with true and the other two with
		/// false, and an empty result throws VapixProtocolException.
		/// </summary>
		private IList<EventDescription> CreateStorageConditions(string diskId, IEnumerable<Topic> availableConditions)
		{
			if (ruleConditionExistService.SupportsStorageDisruptionEvent(availableConditions))
			{
				return new List<EventDescription> { RuleConditionApi.StorageDisruptionEvent(diskId, false) };
			}

			List<EventDescription> conditions = new List<EventDescription>();

			if (ruleConditionExistService.SupportsStorageAvailableEvent(availableConditions))
			{
				conditions.Add(RuleConditionApi.StorageAvailableEvent(diskId, true));
			}
			if (ruleConditionExistService.SupportsStorageLockedEvent(availableConditions))
			{
				conditions.Add(RuleConditionApi.StorageLockedEvent(diskId, false));
			}
			if (ruleConditionExistService.SupportsStorageFullEvent(availableConditions))
			{
				conditions.Add(RuleConditionApi.StorageFullEvent(diskId, false));
			}
			if (!conditions.Any())
			{
				throw new VapixProtocolException("No appropriate storage events to trigger on.");
			}
			return conditions;
		}

		/// <summary>
		/// The camera number is the 0-based source index plus one and is added only for
		/// multiple-port devices. Profile Quality on source index 1 gives
		/// streamprofile=Quality&amp;camera=2, while a single-port device gives
		/// streamprofile=Quality.
		/// </summary>
		private static string BuildStreamOptions(VapixCamera device, string streamProfileName)
		{
			string streamOptions = "streamprofile" + EqualSign + streamProfileName;

			if (device.IsMultiplePortDevice)
			{
				streamOptions += "&";
				streamOptions += "camera" + EqualSign + (device.VideoSourceIndex + 1);
			}

			return streamOptions;
		}

		#endregion
	}
}

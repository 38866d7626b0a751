/*
 * Turns settings values into record action names and per-camera action rule names. Action names
 * depend only on the recording type. Each rule-name method reduces a camera to its source index
 * and its multiple-port and multiple-view flags. It then passes them with its configured base name
 * to GetAdjustedActionRuleName, which decides whether a source number is appended.
 */
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using Telvonex.Vapix;
using Common.Settings;
using System;

namespace CameraCompanion.Recordings.ActionRules.Private
{
	internal class RecordActionRuleNameBuilder : IRecordActionRuleNameBuilder
	{
		#region Private Fields

		/// <summary>
		/// Each setting's Value is read on every call rather than captured at construction.
		/// </summary>
		private readonly IContinuousActionNameSetting continuousActionNameSetting;
		private readonly IMotionActionNameSetting motionActionNameSetting;
		private readonly IMotionActionRuleNameSetting motionActionRuleNameSetting;
		private readonly IContinuousActionRuleNameSetting continuousActionRuleNameSetting;
		private readonly ILowActionRuleNameSetting lowActionRuleNameSetting;
		#endregion

		public RecordActionRuleNameBuilder(
			IContinuousActionNameSetting continuousActionNameSetting,
			IMotionActionNameSetting motionActionNameSetting,
			IContinuousActionRuleNameSetting continuousActionRuleNameSetting,
			IMotionActionRuleNameSetting motionActionRuleNameSetting,
			ILowActionRuleNameSetting lowActionRuleNameSetting)
		{
			Parameter.RequiresNotNull(continuousActionNameSetting);
			Parameter.RequiresNotNull(motionActionNameSetting);
			Parameter.RequiresNotNull(motionActionRuleNameSetting);
			Parameter.RequiresNotNull(continuousActionRuleNameSetting);

			this.continuousActionNameSetting = continuousActionNameSetting;
			this.motionActionNameSetting = motionActionNameSetting;
			this.continuousActionRuleNameSetting = continuousActionRuleNameSetting;
			this.motionActionRuleNameSetting = motionActionRuleNameSetting;
			this.lowActionRuleNameSetting = lowActionRuleNameSetting;
		}

		#region Public Methods

		/// <summary>
		/// Overloads that take a camera only unpack its source index and its two flags into the
		/// matching overload below.
		/// </summary>
		public string GetContinuousActionRuleName(VapixCamera camera)
		{
			return GetContinuousActionRuleName(camera.VideoSourceIndex, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);
		}

		public string GetContinuousActionRuleName(int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
		{
			return GetAdjustedActionRuleName(videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice, continuousActionRuleNameSetting.Value);
		}

		public string GetMotionActionRuleName(VapixCamera camera)
		{
			return GetMotionActionRuleName(camera.VideoSourceIndex, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);
		}

		public string GetMotionActionRuleName(int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
		{
			return GetAdjustedActionRuleName(videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice, motionActionRuleNameSetting.Value);
		}

		public string GetLowActionRuleName(VapixCamera camera)
		{
			return GetLowActionRuleName(camera.VideoSourceIndex, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice);
		}
		public string GetLowActionRuleName(int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
		{
			return GetAdjustedActionRuleName(videoSourceIndex, isMultiplePortDevice, isMultipleViewDevice, lowActionRuleNameSetting.Value);
		}

		/// <summary>
		/// Continuous maps to the continuous action name, and any motion or custom type maps to the
		/// motion one; other types throw ArgumentException.
		/// </summary>
		public string GetActionName(RecordingType recordingType)
		{
			if (recordingType == RecordingType.Continuous)
			{
				return continuousActionNameSetting.Value;
			}

			if (recordingType.IsMotionOrCustomType())
			{
				return motionActionNameSetting.Value;
			}

			throw new ArgumentException("Unknown recording type");
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Multiple-view devices are checked first: they keep the bare base name for source 0 and
		/// append the 1-based number for other sources. Multiple-port devices always append the
		/// number, and any other device gets the bare name. With base name Motion, a view device on
		/// source 0 gives Motion and on source 2 gives Motion3, while a port-only device on source
		/// 0 gives Motion1.
		/// </summary>
		private static string GetAdjustedActionRuleName(int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice, string name)
		{
			var actionRuleName = name + (videoSourceIndex + 1);

			if (isMultipleViewDevice)
			{
				return videoSourceIndex == 0 ? name : actionRuleName;
			}

			return isMultiplePortDevice ? actionRuleName : name;
		}
		#endregion
	}
}

/*
 * Works out which motion recording type a camera uses. Both public methods first build a
 * VapixCamera from the device's cached parameters, then find the camera's motion recording action
 * rule and read the type from its condition descriptions. When that yields Unknown,
 * GetCurrentVideoMotionRecordingTypeAsync falls back to the applications installed on the camera,
 * while GetVideoMotionRecordingTypeAsync defers to the supported-type service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Recordings.ActionRules;
using RuleConditionApi = Telvonex.Vapix.ActionRules.RuleConditionApi;
using VapixApplications = Telvonex.Vapix.Applications;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
	internal class MotionRecordingTypeService : IMotionRecordingTypeService
	{
		private readonly IActionRuleService actionRuleService;
		private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
		private readonly IDeviceParametersCache parametersCache;
		private readonly VapixApplications.IApplicationClient applicationClient;
		private readonly ISupportedMotionRecordingTypeService supportedMotionRecordingTypeService;

		public MotionRecordingTypeService(IActionRuleService actionRuleService,
		                                  IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
		                                  IDeviceParametersCache parametersCache,
		                                  VapixApplications.IApplicationClient applicationClient,
		                                  ISupportedMotionRecordingTypeService supportedMotionRecordingTypeService)
		{
			this.actionRuleService                  = actionRuleService;
			this.recordActionRuleNameBuilder        = recordActionRuleNameBuilder;
			this.parametersCache                    = parametersCache;
			this.applicationClient                  = applicationClient;
			this.supportedMotionRecordingTypeService = supportedMotionRecordingTypeService;
		}

		public async Task<RecordingType> GetCurrentVideoMotionRecordingTypeAsync(Camera camera,
		                                                                         CancellationToken ct)
		{
			VapixCamera vapixCamera = await GetVapixCameraAsync(camera, ct);

			RecordingType recordingTypeFromExistsEvents = await GetRecordingTypeFromExistsEventsAsync(vapixCamera, ct);

			if (recordingTypeFromExistsEvents != RecordingType.Unknown)
			{
				return recordingTypeFromExistsEvents;
			}

			// This fallback never returns Unknown: with neither known application installed it
			// answers Vmd2.
			return await GetMotionRecordingTypeFromInstalledApplicationsAsync(camera, ct);
		}

		public async Task<RecordingType> GetVideoMotionRecordingTypeAsync(Camera camera, CancellationToken ct)
		{
			VapixCamera vapixCamera = await GetVapixCameraAsync(camera, ct);

			RecordingType recordingTypeFromExistsEvents = await GetRecordingTypeFromExistsEventsAsync(vapixCamera, ct);

			if (recordingTypeFromExistsEvents != RecordingType.Unknown)
			{
				return recordingTypeFromExistsEvents;
			}

			// Here the answer comes from the supported-type service rather than from the installed
			// applications, so the two public methods can return different types for the same
			// camera.
			return await supportedMotionRecordingTypeService.GetSupportedMotionRecordingTypeAsync(vapixCamera);
		}

		private async Task<RecordingType> GetRecordingTypeFromExistsEventsAsync(VapixCamera vapixCamera, CancellationToken ct)
		{
			var motionActionRuleEventDescriptions = await GetMotionActionRuleEventDescriptionsAsync(vapixCamera, ct);

			// The checks run from Vmd3 down to VideoMotion, so a rule whose conditions include
			// more than one of them reports the first match, e.g. Vmd3 when it has both Vmd3 and
			// VideoMotion conditions.
			if (motionActionRuleEventDescriptions.Contains(RuleConditionApi.IsVideoMotionDetection3))
			{
				return RecordingType.Vmd3;
			}

			if (motionActionRuleEventDescriptions.Contains(RuleConditionApi.IsVideoMotionDetection2))
			{
				return RecordingType.Vmd2;
			}

			if (motionActionRuleEventDescriptions.Contains(RuleConditionApi.IsVideoMotion))
			{
				return RecordingType.VideoMotion;
			}

			return RecordingType.Unknown;
		}

		private async Task<System.Collections.Generic.IList<EventDescription>> GetMotionActionRuleEventDescriptionsAsync(VapixCamera camera,
		                                                                                                                CancellationToken ct)
		{
			// Every recording action rule on the device is listed, then filtered locally by name,
			// so the VapixCamera built with the port and view flags decides which rule name is
			// sought.
			var existingRecordingsActionRules = await actionRuleService.ListAllRecordingActionRulesOnDeviceAsync(camera, ct);

			string motionActionRuleName = recordActionRuleNameBuilder.GetMotionActionRuleName(camera);

			// First rule whose name exactly equals the built name; with several of the same name,
			// later ones are ignored.
			var motionActionRule = existingRecordingsActionRules
				.FirstOrDefault(ar => ar.Name.Equals(motionActionRuleName));

			// No matching rule, or one without condition descriptions, gives an empty list, which
			// the caller turns into Unknown.
			return motionActionRule?.ConditionDescriptions ?? new System.Collections.Generic.List<EventDescription>();
		}

		private async Task<RecordingType> GetMotionRecordingTypeFromInstalledApplicationsAsync(Camera camera, CancellationToken ct)
		{
			// Uses camera.ToVapixDevice() directly, so this lookup does not depend on the cached
			// port and view flags.
			var installedApplications = await applicationClient.ListInstalledApplicationsAsync(camera.ToVapixDevice(), ct);
			// "VMD3" is checked before "VideoMotionDetection", so a camera with both installed is
			// reported as Vmd3.
			if (System.Linq.Enumerable.Any(installedApplications, a => a.Name == "VMD3"))
			{
				return RecordingType.Vmd3;
			}

			if (System.Linq.Enumerable.Any(installedApplications, a => a.Name == "VideoMotionDetection"))
			{
				return RecordingType.VideoMotion;
			}

			return RecordingType.Vmd2;
		}

		private async Task<VapixCamera> GetVapixCameraAsync(Camera camera, CancellationToken ct)
		{
			// The port and view flags from the device parameters decide how the VapixCamera is
			// built, which in turn is passed to the rule-name builder.
			CachedParameters cachedParameters = await parametersCache.GetRefreshedParametersAsync(camera.Id, ct);
			return camera.ToVapixCamera(cachedParameters.IsMultiplePortDevice, cachedParameters.IsMultipleViewDevice);
		}
	}
}

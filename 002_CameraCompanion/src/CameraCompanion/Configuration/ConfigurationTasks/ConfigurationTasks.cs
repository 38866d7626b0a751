/*
 * Holds a read-only snapshot of one camera's configuration and checks whether stream profile names
 * match the camera's default high and low profiles. The validator asks the stream profile settings
 * service for those two default names on each call and compares them with profile names, whether
 * given directly, read from a profile list, or parsed from a recording action rule.
 */
using System;
using System.Collections.Generic;

using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.Audio;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Configuration.ConfigurationTasks {
	/// <summary>
	/// All properties are set once in the constructor and have private setters, so an instance
	/// cannot change after it is built. The constructor stores each argument as given without null
	/// checks, and it keeps the caller's collections by reference, so later changes to those lists
	/// show through.
	/// </summary>
	public class CameraConfiguration {
		public CameraConfiguration(
			Camera camera,
			ConfigurationStatus status,
			StorageStatus storageStatus,
			bool isMultiplePortDevice,
			bool hasPirSupport,
			IEnumerable<Resolution> resolutions,
			string modelName,
			string firmwareVersion,
			CameraRecordConfiguration continuousRecordConfiguration,
			CameraRecordConfiguration motionRecordConfiguration,
			IList<StorageConfiguration> storageConfigurations,
			StorageConfiguration selectedStorageConfiguration,
			DateTime? oldestRecording,
			bool hasApplicationSupport,
			bool hasVmd3Support,
			CameraAudioStatus cameraAudioStatus,
			bool isRotationSupported,
			bool isMultipleViewDevice,
			IEnumerable<StreamProfile> streamProfiles) {

			Camera = camera;
			Status = status;
			StorageStatus = storageStatus;
			IsMultiplePortDevice = isMultiplePortDevice;
			HasPirSupport = hasPirSupport;
			Resolutions = resolutions;
			ModelName = modelName;
			FirmwareVersion = firmwareVersion;
			ContinuousRecordConfiguration = continuousRecordConfiguration;
			MotionRecordConfiguration = motionRecordConfiguration;
			StorageConfigurations = storageConfigurations;
			SelectedStorageConfiguration = selectedStorageConfiguration;
			OldestRecording = oldestRecording;
			HasApplicationSupport = hasApplicationSupport;
			HasVmd3Support = hasVmd3Support;
			CameraAudioStatus = cameraAudioStatus;
			IsRotationSupported = isRotationSupported;
			IsMultipleViewDevice = isMultipleViewDevice;
			StreamProfiles = streamProfiles;
		}

		public Camera Camera { get; private set; }

		public ConfigurationStatus Status { get; private set; }
		public StorageStatus StorageStatus { get; private set; }
		public bool IsMultiplePortDevice { get; private set; }
		public IEnumerable<Resolution> Resolutions { get; private set; }
		public string ModelName { get; private set; }
		public string FirmwareVersion { get; private set; }
		public CameraRecordConfiguration ContinuousRecordConfiguration { get; private set; }
		public CameraRecordConfiguration MotionRecordConfiguration { get; private set; }
		public IList<StorageConfiguration> StorageConfigurations { get; private set; }
		public StorageConfiguration SelectedStorageConfiguration { get; private set; }
		public bool HasPirSupport { get; private set; }
		public DateTime? OldestRecording { get; private set; }
		public bool HasApplicationSupport { get; private set; }
		public bool HasVmd3Support { get; private set; }
		public CameraAudioStatus CameraAudioStatus { get; private set; }
		public bool IsRotationSupported { get; private set; }
		public bool IsMultipleViewDevice { get; private set; }
		public IEnumerable<StreamProfile> StreamProfiles { get; private set; }
	}

	public class ConfigurationErrorValidator : IConfigurationErrorValidator {
		private readonly IStreamProfileSettingsService streamProfileSettingsService;
		private readonly IRecordActionRuleParser recordActionRuleParser;

		public ConfigurationErrorValidator(IStreamProfileSettingsService streamProfileSettingsService, IRecordActionRuleParser recordActionRuleParser) {
			this.streamProfileSettingsService = streamProfileSettingsService;
			this.recordActionRuleParser = recordActionRuleParser;
		}

		/// <summary>
		/// Returns true only when the name exactly equals the default high or the default low name,
		/// using ordinal string equality. The low-profile name is fetched only when the high one
		/// does not match.
		/// </summary>
		public bool IsValidStreamProfile(VapixCamera vapixCamera, string profileName) {
			return profileName == streamProfileSettingsService.GetDefaultHighProfileName(vapixCamera) ||
				profileName == streamProfileSettingsService.GetDefaultLowProfileName(vapixCamera);
		}

		/// <summary>
		/// Returns false only when both default names are found among the given profiles. For
		/// example, a list that holds only the default high profile returns true, and so does an
		/// empty list.
		/// </summary>
		public bool IsDefaultStreamProfilesMissing(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles) {
			var highProfileName = streamProfileSettingsService.GetDefaultHighProfileName(camera);
			var lowProfileName = streamProfileSettingsService.GetDefaultLowProfileName(camera);

			// Each name is matched with Equals on the profile's own Name, which is an exact,
			// case-sensitive comparison.
			if (streamProfiles.Contains(profile => profile.Name.Equals(highProfileName)) &&
				streamProfiles.Contains(profile => profile.Name.Equals(lowProfileName))) {
				return false;
			}

			return true;
		}

		public bool IsUsingValidStreamProfile(VapixCamera camera, ActionRule actionRule) {
			// The cast to object makes this a plain reference null test that skips any == overload
			// on ActionRule. A missing rule counts as valid because there is no profile to check.
			if ((object)actionRule == null) {
				return true;
			}

			// The profile name comes from the rule's own text, so the outcome depends on how the
			// parser reads that rule.
			var profileName = recordActionRuleParser.ParseActionRuleStreamProfileName(actionRule);

			return IsValidStreamProfile(camera, profileName);
		}
	}
}

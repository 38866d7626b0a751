/*
 * Reads and writes per-camera configuration on the device through injected services, then turns
 * what it gathers into CameraConfiguration objects using the camera configuration builder. The
 * read path is GetConfigurationInfoAsync. It collects capabilities, audio status, record rules,
 * storage and stream profiles in a fixed order, and maps each caught exception type to a
 * ConfigurationStatus, so partial results come back instead of an error. Each public Set method
 * pushes one kind of change (record rules, schedule, low action rule switch, storage, stream
 * profiles or audio). It then rebuilds the configuration from the stored one plus the resulting
 * status. A storage change is applied to the device once and then applied to every camera
 * configuration passed in, re-reading record and storage state per camera. Only
 * GetCameraConfigurationAsync takes the per-serial-number lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;
using Telvonex.Vapix.Parameters.Properties;
using Telvonex.Vapix.Recordings;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.Audio;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
// using CameraCompanion.Modules.Core; (no such namespace in the tree; nothing here needs it)
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.Sites.Access.User;
using Common.Threading;
using Brand = Telvonex.Vapix.Parameters.Brand;
using Image = Telvonex.Vapix.Parameters.Properties.Image;
using ImageSource = Telvonex.Vapix.Parameters.ImageSource;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    /// <summary>
    /// Holds no per-call state except the device lock. Every other field is an injected service,
    /// and all results are returned as new configuration objects rather than stored here.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Old code, fix when appropriate.")]
    internal class ConfigurationTaskBuilder : IConfigurationTaskBuilder
    {
        /// <summary>
        /// The rotation parameter value that IsRotationSupported treats as meaning rotation is
        /// unavailable. An empty or whitespace value means the same.
        /// </summary>
        private const string RotationNotSupported = "0";
        private readonly ICameraConfigurationBuilder cameraConfigurationBuilder;
        private readonly IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IStorageConfigurationService storageConfigurationService;
        /// <summary>
        /// Supplies the cached device facts: resolutions, multi-port, PIR, application and VMD3
        /// support. GetCameraCapabilitiesInfoAsync combines them with live parameters read through
        /// paramClient.
        /// </summary>
        private readonly IDeviceParametersCache parametersCache;
        private readonly IRecordingClient recordingClient;
        private readonly IMotionDetectionService motionDetectionService;
        private readonly IAudioConfigurationService audioConfigurationService;
        private readonly IDeviceParamClient paramClient;
        private readonly IStreamProfileService streamProfileService;
        private readonly IScheduledRecordingService scheduledRecordingService;
        private readonly IActionRuleService actionRuleService;
        /// <summary>
        /// Keyed only by the camera serial number, so reads for different video sources with the
        /// same serial number wait for each other. The lock belongs to this instance, so it only
        /// serializes calls made through the same builder.
        /// </summary>
        private readonly AsyncDeviceLock deviceLock = new AsyncDeviceLock();
        private readonly IVapixParametersParser parametersParser;
        private readonly ICurrentUserService currentUserService;

        /// <summary>
        /// Stores the dependencies as given, without null checks. A missing service only shows up
        /// when a method that uses it runs.
        /// </summary>
        public ConfigurationTaskBuilder(
            ICameraConfigurationBuilder cameraConfigurationBuilder,
            IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation,
            IRecordConfigurationService recordConfigurationService,
            IStorageConfigurationService storageConfigurationService,
            IDeviceParametersCache parametersCache,
            IRecordingClient recordingClient,
            IMotionDetectionService motionDetectionService,
            IAudioConfigurationService audioConfigurationService,
            IDeviceParamClient paramClient,
            IStreamProfileService streamProfileService,
            IScheduledRecordingService scheduledRecordingService,
            IActionRuleService actionRuleService,
            IVapixParametersParser parametersParser,
            ICurrentUserService currentUserService)
        {
            this.cameraConfigurationBuilder = cameraConfigurationBuilder;
            this.streamProfileActionRuleInstallation = streamProfileActionRuleInstallation;
            this.recordConfigurationService = recordConfigurationService;
            this.storageConfigurationService = storageConfigurationService;
            this.parametersCache = parametersCache;
            this.recordingClient = recordingClient;
            this.motionDetectionService = motionDetectionService;
            this.audioConfigurationService = audioConfigurationService;
            this.paramClient = paramClient;
            this.streamProfileService = streamProfileService;
            this.scheduledRecordingService = scheduledRecordingService;
            this.actionRuleService = actionRuleService;
            this.parametersParser = parametersParser;
            this.currentUserService = currentUserService;
        }

        /// <summary>
        /// Gets the camera configuration for the specified camera asynchronously.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <returns>A task that will be completed with the camera configuration for the camera.</returns>
        public async Task<CameraConfiguration> GetCameraConfigurationAsync(Camera camera)
        {
            // A null camera is rejected before the lock is taken, so no lock entry is created for
            // invalid input.
            Parameter.RequiresNotNull(camera);

            // The using block releases the lock when the returned handle is disposed, which also
            // happens if an exception escapes. Most device errors are already caught inside
            // GetConfigurationInfoAsync.
            using (await deviceLock.LockAsync(camera.SerialNumber))
            {
                Log.Info("Update camera configuration for {0} - video source {1}", camera, camera.VideoSourceIndex);
                // Never throws for the device errors it maps to a status. On NoContact, for
                // example, it returns defaults with ConfigurationStatus.NoContact, and that still
                // goes to the builder.
                var info = await GetConfigurationInfoAsync(camera);
                Log.Info("Finished updating camera configuration for {0} - video source {1}", camera, camera.VideoSourceIndex);
                // The configuration is built while the lock is still held, so a second reader of
                // the same serial number cannot interleave between the read and the build.
                return cameraConfigurationBuilder.BuildCameraConfiguration(info);
            }
        }

        /// <summary>
        /// Gets or adds the default motion detection window asynchronously.
        /// </summary>
        /// <returns>A <see cref="Task{TResult}"/> representing the asynchronous operation.</returns>
        public Task<MotionDetectionWindow> GetOrAddDefaultMotionDetectionWindowAsync(CameraConfiguration cameraConfiguration)
        {
            Parameter.RequiresNotNull(cameraConfiguration);

            // The multi-port and multi-view flags come from the stored configuration rather than a
            // fresh device query. They decide how the camera is addressed when the window is
            // looked up or created.
            var camera = cameraConfiguration.Camera.ToVapixCamera(cameraConfiguration.IsMultiplePortDevice, cameraConfiguration.IsMultipleViewDevice);
            // Exceptions from the motion detection service are not caught here, unlike the Set
            // methods, so they surface to the caller through the returned task.
            return motionDetectionService.GetOrAddDefaultMotionDetectionWindowAsync(camera, CancellationToken.None);
        }

        /// <summary>
        /// Sets the camera record configuration asynchronously.
        /// </summary>
        /// <param name="cameraRecordConfiguration">The camera record configuration.</param>
        /// <param name="storedCameraConfiguration">The stored camera configuration.</param>
        /// <returns>A task that will be completed with the camera configuration.</returns>
        public async Task<CameraConfiguration> SetCameraRecordConfigurationAsync(CameraRecordConfiguration cameraRecordConfiguration, CameraConfiguration storedCameraConfiguration)
        {
            Parameter.RequiresNotNull(cameraRecordConfiguration);
            Parameter.RequiresNotNull(storedCameraConfiguration);

            // Starts at Ok and is changed only by the three catches below. Any other exception
            // type propagates out of the method.
            var status = ConfigurationStatus.Ok;
            var camera = storedCameraConfiguration.Camera;
            // Converted with the stored multi-port and multi-view flags so the record rules are
            // written to the right port or view on the device.
            var vapixCamera = camera.ToVapixCamera(storedCameraConfiguration.IsMultiplePortDevice, storedCameraConfiguration.IsMultipleViewDevice);

            try
            {
                await recordConfigurationService.SetCameraRecordConfigurationAsync(vapixCamera, cameraRecordConfiguration, false);
            }
            catch (NoContactException exception)
            {
                status = ConfigurationStatus.NoContact;
                Log.Warn(
                    "No contact on camera {0}, video source {1}, setting record configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (InvalidCredentialsException exception)
            {
                status = ConfigurationStatus.InvalidCredentials;
                Log.Warn(
                    "Invalid credentials on camera {0}, video source {1}, setting configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (VapixException exception)
            {
                status = ConfigurationStatus.Error;
                Log.Warn(
                    "Unknown error {0}, video source {1}, setting record configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }

            // Built even after a failure. The result carries the new record configuration together
            // with the status, so the caller sees which write failed and why.
            return cameraConfigurationBuilder.BuildCameraConfiguration(status, cameraRecordConfiguration, storedCameraConfiguration);
        }

        /// <summary>
        /// Sets the schedule configuration asynchronously.
        /// </summary>
        /// <param name="cameraRecordConfiguration">The camera record configuration.</param>
        /// <param name="storedCameraConfiguration">The stored camera configuration.</param>
        /// <param name="streamProfileParameters">The stream profile parameters.</param>
        /// <returns>A task that will be completed with the camera configuration.</returns>
        public async Task<CameraConfiguration> SetScheduleConfigurationAsync(
            CameraRecordConfiguration cameraRecordConfiguration,
            CameraConfiguration storedCameraConfiguration,
            UpdateStreamProfileParameters streamProfileParameters)
        {
            Parameter.RequiresNotNull(cameraRecordConfiguration);
            Parameter.RequiresNotNull(storedCameraConfiguration);
            Parameter.RequiresNotNull(streamProfileParameters);

            // Same status mapping as SetCameraRecordConfigurationAsync. Only the three caught
            // exception types turn Ok into another status.
            var status = ConfigurationStatus.Ok;
            var camera = storedCameraConfiguration.Camera;
            // Two pure steps come before any device call. The first copies the record settings
            // into a ScheduledRecordConfiguration, and the second wraps it with the stream profile
            // flags and target device.
            var scheduledRecordConfiguration = BuildScheduledRecordConfiguration(cameraRecordConfiguration);
            var scheduledRecordParameters = BuildScheduleRecordParameters(cameraRecordConfiguration, streamProfileParameters, scheduledRecordConfiguration);
            try
            {
                // The whole schedule change goes through one service call, so any of the three
                // mapped errors leaves the returned status describing that single call.
                await scheduledRecordingService.SetScheduledRecordConfigurationAsync(scheduledRecordParameters);
            }
            catch (NoContactException exception)
            {
                status = ConfigurationStatus.NoContact;
                Log.Warn(
                    "No contact on camera {0}, video source {1}, setting record configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (InvalidCredentialsException exception)
            {
                status = ConfigurationStatus.InvalidCredentials;
                Log.Warn(
                    "Invalid credentials on camera {0}, video source {1}, setting configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (VapixException exception)
            {
                status = ConfigurationStatus.Error;
                Log.Warn(
                    "Unknown error {0}, video source {1}, setting record configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }

            // Built the same way as after a record configuration write, pairing the status with
            // the requested record configuration.
            return cameraConfigurationBuilder.BuildCameraConfiguration(status, cameraRecordConfiguration, storedCameraConfiguration);
        }

        /// <summary>
        /// Sets the low action rule switch asynchronously.
        /// </summary>
        /// <param name="storedCameraConfiguration">The stored camera configuration.</param>
        /// <param name="streamProfileParameters">The stream profile parameters.</param>
        /// <returns>A task that will be completed with the camera configuration.</returns>
        public async Task<CameraConfiguration> SetLowActionRuleSwitchAsync(
            CameraConfiguration storedCameraConfiguration,
            UpdateStreamProfileParameters streamProfileParameters)
        {
            Parameter.RequiresNotNull(storedCameraConfiguration);
            Parameter.RequiresNotNull(streamProfileParameters);

            var camera = storedCameraConfiguration.Camera;
            // Starts from the stored status rather than Ok. A success keeps whatever status the
            // configuration already had. For example, a stored ConfigurationNeedsUpdate stays
            // ConfigurationNeedsUpdate after a successful switch update.
            var status = storedCameraConfiguration.Status;

            try
            {
                // The camera to update comes from the stream profile parameters, not from the
                // stored configuration, and the switch follows the multistreaming flag in those
                // parameters.
                await actionRuleService.UpdateLowActionRuleSwitchAsync(
                    streamProfileParameters.VapixCamera,
                    streamProfileParameters.IsMultistreamingEnabled,
                    CancellationToken.None);
            }
            catch (NoContactException exception)
            {
                status = ConfigurationStatus.NoContact;
                Log.Warn(
                    "No contact on camera {0}, video source {1}, updating low action rule, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (InvalidCredentialsException exception)
            {
                status = ConfigurationStatus.InvalidCredentials;
                Log.Warn(
                    "Invalid credentials on camera {0}, video source {1}, updating low action rule, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (VapixException exception)
            {
                status = ConfigurationStatus.Error;
                Log.Warn(
                    "Unknown error {0}, video source {1}, updating low action rule, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }

            // Uses the static builder overload, not the injected one. It keeps the stored storage
            // status and only replaces the configuration status.
            return CameraConfigurationBuilder.BuildCameraConfiguration(storedCameraConfiguration, status, storedCameraConfiguration.StorageStatus);
        }

        /// <summary>
        /// Sets the storage configuration asynchronously.
        /// </summary>
        /// <param name="storageConfiguration">The storage configuration.</param>
        /// <param name="currentConfigurations">The current configurations.</param>
        /// <returns>
        /// A task that will be completed with the camera configurations.
        /// </returns>
        public async Task<IEnumerable<CameraConfiguration>> SetStorageConfigurationAsync(
            StorageConfiguration storageConfiguration,
            IList<CameraConfiguration> currentConfigurations)
        {
            Parameter.RequiresNotNull(storageConfiguration);
            Parameter.RequiresNotNull(currentConfigurations);
            // At least one configuration is required because the first entry's camera is the
            // target of the device-wide storage write and the storage list retrieval.
            Parameter.Requires(currentConfigurations.Any(), "current configurations cannot be empty");

            // Only the first configuration's camera is used for the device-level storage calls.
            // The other entries are assumed to be on the same device, since their record rules are
            // then pointed at the returned disk.
            var camera = currentConfigurations.First().Camera;
            var storageStatus = StorageStatus.Unknown;
            IList<StorageConfiguration> storageConfigurations;
            StorageConfiguration newStorageConfiguration;
            try
            {
                // The storage is written before the list is retrieved, so the retrieved list
                // already includes the newly configured disk.
                newStorageConfiguration = await SetDeviceStorageConfigurationAsync(storageConfiguration, camera);
                storageConfigurations = await storageConfigurationService.RetrieveStorageConfigurationsAsync(camera, CancellationToken.None);
            }
            catch (StorageConfigurationException exception)
            {
                // The error status is chosen from the requested storage type. A request that is
                // neither a network share nor an SD card leaves the status Unknown.
                if (storageConfiguration.IsNetworkShare)
                {
                    storageStatus = StorageStatus.NetworkShareError;
                }
                else if (storageConfiguration.IsSDCard)
                {
                    storageStatus = StorageStatus.SDCardError;
                }

                Log.Warn(
                    "Storage error for camera {0}, video source {1}, getting configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
                // A storage failure keeps the configuration status Ok for every entry and reports
                // the problem only through the storage status. Nothing per camera is attempted.
                return currentConfigurations.Select(c =>
                    CameraConfigurationBuilder.BuildCameraConfiguration(c, ConfigurationStatus.Ok, storageStatus)).ToList();
            }
            catch (VapixException exception)
            {
                Log.Warn(
                    "Exception for camera {0}, video source {1}, getting configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
                // Any other VapixException is mapped through GetConfigurationStatus, for example
                // NoContactException to NoContact. The storage status stays Unknown for every
                // returned entry.
                return currentConfigurations.Select(c =>
                    CameraConfigurationBuilder.BuildCameraConfiguration(c, GetConfigurationStatus(exception), storageStatus)).ToList();
            }

            // One ConfigurationInfo is collected per input configuration, in input order, and they
            // are all built together at the end.
            var newConfigurationInfos = new List<ConfigurationInfo>();
            foreach (var configuration in currentConfigurations)
            {
                var currentCamera = configuration.Camera;
                // Each camera gets its own status, so one camera failing does not change the
                // status reported for the others.
                var status = ConfigurationStatus.Ok;
                RecordConfigurationInfo recordInfo = null;
                StorageConfiguration selectedStorageConfiguration = null;
                DateTime? oldestRecording = null;
                try
                {
                    // Points the camera's existing record rules at the new disk, or installs rules
                    // if it has none. This runs before the record info is read back, so the read
                    // sees the updated storage id.
                    await UpdateCameraStorageConfigurationAsync(newStorageConfiguration, configuration);
                    recordInfo = await GetRecordingConfigurationAsync(
                        currentCamera,
                        configuration.IsMultiplePortDevice,
                        configuration.IsMultipleViewDevice);
                    // The selected storage is the disk that the continuous rule records to. If
                    // there is no continuous rule or no matching disk, it is null and
                    // GetStorageStatus gives NoStorage.
                    selectedStorageConfiguration = GetSelectedStorageConfiguration(storageConfigurations, recordInfo);
                    storageStatus = GetStorageStatus(selectedStorageConfiguration);

                    // The oldest recording is looked up only when the selected disk is healthy,
                    // because the recording listing depends on the disk being reachable.
                    if ((storageStatus == StorageStatus.NetworkShare || storageStatus == StorageStatus.SDCard) && selectedStorageConfiguration != null)
                    {
                        oldestRecording = await GetOldestRecordingAsync(currentCamera, configuration.IsMultiplePortDevice, selectedStorageConfiguration.DiskId);
                    }
                }
                catch (NoContactException exception)
                {
                    // A 400 response inside a NoContactException is treated as a storage database
                    // write problem, not lost contact. The configuration status stays Ok and only
                    // the storage status changes.
                    if (IsCameraDatabaseWriteError(exception))
                    {
                        Log.Warn("Storage error probably because of camera database write error");

                        // If the failure happened before a storage configuration was selected,
                        // this falls back to the network share variant.
                        storageStatus = selectedStorageConfiguration != null && selectedStorageConfiguration.IsSDCard
                                            ? StorageStatus.SDCardDatabaseWriteError
                                            : StorageStatus.NetworkShareDatabaseWriteError;
                    }
                    else
                    {
                        status = ConfigurationStatus.NoContact;
                        Log.Warn(
                            "No contact on camera {0}, video source {1}, getting configuration, {2}",
                            currentCamera.SerialNumber,
                            currentCamera.VideoSourceIndex,
                            exception);
                    }
                }
                catch (InvalidCredentialsException exception)
                {
                    status = ConfigurationStatus.InvalidCredentials;
                    Log.Warn(
                        "Invalid credentials camera {0}, video source {1}, setting storage configuration: {2}",
                        currentCamera.SerialNumber,
                        currentCamera.VideoSourceIndex,
                        exception);
                }
                catch (VapixException exception)
                {
                    status = ConfigurationStatus.Error;
                    Log.Warn(
                        "Unknown error {0}, video source {1}, setting storage configuration: {2}",
                        currentCamera.SerialNumber,
                        currentCamera.VideoSourceIndex,
                        exception);
                }
                catch (UpgradeStreamProfilesAndActionRulesException exception)
                {
                    // A failed stream profile and action rule upgrade is reported as
                    // ConfigurationNeedsUpdate rather than a general error.
                    status = ConfigurationStatus.ConfigurationNeedsUpdate;
                    Log.Warn(
                        "Couldn't update Action rules and stream profiles. Camera {0}, video source {1}. {2}",
                        camera.SerialNumber,
                        camera.VideoSourceIndex,
                        exception);
                }
                catch (RepairableConfigurationException exception)
                {
                    // Thrown when the read-back record rules lack a continuous or motion rule. It
                    // maps to ConfigurationError.
                    status = ConfigurationStatus.ConfigurationError;
                    Log.Warn(
                        "Configuration error for camera {0}, video source {1}, getting configuration, {2}",
                        camera.SerialNumber,
                        camera.VideoSourceIndex,
                        exception);
                }

                // Built whatever the outcome, with whichever values were set before the failure.
                // This is how a camera that failed still appears in the result.
                var storageConfigurationInfo = new StorageConfigurationInfo(storageStatus, storageConfigurations, selectedStorageConfiguration, oldestRecording);
                // The capability fields are copied from the existing configuration rather than
                // re-read. A missing record info becomes an empty one, so the builder never
                // receives null.
                var configurationInfo = new ConfigurationInfo(currentCamera, status, CreateCameraConfigurationInfo(configuration), recordInfo ?? new RecordConfigurationInfo(null, null), storageConfigurationInfo, configuration.CameraAudioStatus, configuration.StreamProfiles);
                newConfigurationInfos.Add(configurationInfo);

                recordInfo = null;
                selectedStorageConfiguration = null;
                oldestRecording = null;
            }

            // The per-camera infos are built in one call, in the same order as
            // currentConfigurations.
            return cameraConfigurationBuilder.BuildCameraConfigurations(newConfigurationInfos);
        }

        /// <summary>
        /// Sets the stream profiles asynchronously.
        /// </summary>
        /// <param name="streamProfiles">The stream profiles.</param>
        /// <param name="storedConfiguration">The stored configuration.</param>
        /// <returns>A task that will be completed with the camera configuration.</returns>
        public async Task<CameraConfiguration> SetStreamProfilesAsync(IEnumerable<StreamProfile> streamProfiles, CameraConfiguration storedConfiguration)
        {
            Parameter.RequiresNotNull(streamProfiles);
            Parameter.RequiresNotNull(storedConfiguration);

            // Stream profiles are updated on the device as a whole, so this uses ToVapixDevice
            // rather than the port-aware ToVapixCamera conversion.
            var device = storedConfiguration.Camera.ToVapixDevice();
            var status = await UpdateStreamProfilesOnCameraAsync(device, streamProfiles);

            // The requested profiles are passed to the builder whatever the status. After a
            // failure partway through, the returned configuration lists profiles that may not all
            // be on the device.
            return CameraConfigurationBuilder.BuildCameraConfiguration(storedConfiguration, status, streamProfiles);
        }

        /// <summary>
        /// Sets the audio asynchronously.
        /// </summary>
        /// <param name="enableAudio">if set to <c>true</c> [enable audio].</param>
        /// <param name="currentConfiguration">The current configuration.</param>
        /// <returns>A task that will be completed with the camera configuration.</returns>
        public Task<CameraConfiguration> SetAudioAsync(bool enableAudio, CameraConfiguration currentConfiguration)
        {
            Parameter.RequiresNotNull(currentConfiguration, "currentConfiguration");

            // A captured local. The catch handlers below assign it, and the final Then
            // continuation reads it when building the result.
            var status = ConfigurationStatus.Ok;
            var camera = currentConfiguration.Camera;
            // Chained continuations replace async and await here. Each Catch().Exception<T>
            // handler records a status and logs; the Then step then builds the configuration from
            // that status.
            return audioConfigurationService.SetAudioAsync(camera, enableAudio, CancellationToken.None)
                .Catch().Exception<NoContactException>(e =>
                    {
                        status = ConfigurationStatus.NoContact;
                        Log.Warn(
                            "No contact on camera {0}, video source {1}, setting audio, {2}",
                            camera.SerialNumber,
                            camera.VideoSourceIndex,
                            e);
                    })
                .Catch().Exception<InvalidCredentialsException>(e =>
                    {
                        status = ConfigurationStatus.InvalidCredentials;
                        Log.Warn(
                            "Invalid credentials on camera {0}, video source {1}, setting audio, {2}",
                            camera.SerialNumber,
                            camera.VideoSourceIndex,
                            e);
                    })
                .Catch().Exception<VapixProtocolException>(e =>
                    {
                        status = ConfigurationStatus.Error;
                        Log.Warn(
                           "Unknown error {0}, video source {1}, setting audio, {2}",
                           camera.SerialNumber,
                           camera.VideoSourceIndex,
                           e);
                    })
                .Then(() => cameraConfigurationBuilder.BuildCameraConfiguration(status, enableAudio ? CameraAudioStatus.Enabled : CameraAudioStatus.Disabled, currentConfiguration));
        }

        /// <summary>
        /// Wraps the schedule into the parameters object the scheduled recording service consumes.
        /// IsStorageUpdated is always false on this path because only the schedule changes here.
        /// </summary>
        private static ScheduledRecordParameters BuildScheduleRecordParameters(
            CameraRecordConfiguration cameraRecordConfiguration,
            UpdateStreamProfileParameters streamProfileParameters,
            ScheduledRecordConfiguration scheduledRecordConfiguration)
        {
            return new ScheduledRecordParameters
            {
                HasLowSwitchChanged = streamProfileParameters.IsSwitchingLowActionRuleOnOrOff,
                IsMultistreamingEnabled = streamProfileParameters.IsMultistreamingEnabled,
                IsStorageUpdated = false,
                MotionDetectionWindow = cameraRecordConfiguration.MotionDetectionWindow,
                ScheduledRecordConfiguration = scheduledRecordConfiguration,
                VapixDevice = streamProfileParameters.VapixCamera
            };
        }

        /// <summary>
        /// Requires StreamProfile to be non-null, since only its name is copied. Missing condition
        /// descriptions stay null, and otherwise a new list is made from them.
        /// </summary>
        private static ScheduledRecordConfiguration BuildScheduledRecordConfiguration(CameraRecordConfiguration cameraRecordConfiguration)
        {
            return new ScheduledRecordConfiguration(
                cameraRecordConfiguration.RecordingType,
                cameraRecordConfiguration.StorageId,
                cameraRecordConfiguration.IsEnabled,
                cameraRecordConfiguration.StreamProfile.Name,
                cameraRecordConfiguration.ActiveScheduleIds,
                cameraRecordConfiguration.PreBuffer,
                cameraRecordConfiguration.PostBuffer,
                cameraRecordConfiguration.ConditionDescriptions?.ToList());
        }

        /// <summary>
        /// Gives the same mapping as the catch blocks elsewhere, for code that holds a general
        /// VapixException: NoContact, then InvalidCredentials, otherwise Error.
        /// </summary>
        private static ConfigurationStatus GetConfigurationStatus(VapixException e)
        {
            if (e is NoContactException)
            {
                return ConfigurationStatus.NoContact;
            }

            if (e is InvalidCredentialsException)
            {
                return ConfigurationStatus.InvalidCredentials;
            }

            return ConfigurationStatus.Error;
        }

        /// <summary>
        /// Every piece starts at an empty or Unknown default, so whichever step throws, the parts
        /// not yet read are still valid values for the returned info.
        /// </summary>
        private async Task<ConfigurationInfo> GetConfigurationInfoAsync(Camera camera)
        {
            var cameraInfo = new CameraConfigurationInfo(null, null, new List<Resolution>(), false, false, false, false, false, false);
            var cameraAudioStatus = CameraAudioStatus.Unknown;
            var recordInfo = new RecordConfigurationInfo(null, null);
            IList<StorageConfiguration> storageConfigurations = new List<StorageConfiguration>();
            StorageConfiguration selectedStorageConfiguration = null;
            var storageStatus = StorageStatus.Unknown;
            DateTime? oldestRecording = null;
            var status = ConfigurationStatus.Ok;
            var streamProfiles = Enumerable.Empty<StreamProfile>();
            try
            {
                // Capabilities are read first because the record rules and stream profiles below
                // need its multi-port and multi-view flags to address the camera.
                cameraInfo = await GetCameraCapabilitiesInfoAsync(camera);
                cameraAudioStatus = await audioConfigurationService.GetAudioStatusAsync(camera, CancellationToken.None);
                // A non-administrator gets capabilities and audio status, then stops with
                // InvalidCredentials. Record rules, storage and stream profiles are never queried
                // and keep their empty defaults.
                if (currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
                {
                    status = ConfigurationStatus.InvalidCredentials;
                    return new ConfigurationInfo(
                    camera,
                    status,
                    cameraInfo,
                    recordInfo,
                    new StorageConfigurationInfo(storageStatus, storageConfigurations, selectedStorageConfiguration,
                                                 oldestRecording),
                    cameraAudioStatus,
                    streamProfiles);
                }
                // Can throw RepairableConfigurationException when a continuous or motion rule is
                // missing. The outer catch maps that to ConfigurationError and keeps the
                // capabilities already read.
                recordInfo = await GetRecordingConfigurationAsync(
                        camera,
                        cameraInfo.IsMultiplePortDevice,
                        cameraInfo.IsMultipleViewDevice);

                storageConfigurations = await storageConfigurationService.RetrieveStorageConfigurationsAsync(
                    camera,
                    CancellationToken.None);

                // The selection depends on recordInfo, so it must come after the record
                // configuration read and the storage list retrieval.
                selectedStorageConfiguration = GetSelectedStorageConfiguration(storageConfigurations, recordInfo);

                storageStatus = GetStorageStatus(selectedStorageConfiguration);

                if ((storageStatus == StorageStatus.NetworkShare || storageStatus == StorageStatus.SDCard) && selectedStorageConfiguration != null)
                {
                    // The inner catch absorbs only database write errors, turning them into a
                    // storage status. Any other NoContactException is rethrown and reaches the
                    // outer NoContact catch.
                    try
                    {
                        oldestRecording = await GetOldestRecordingAsync(camera, cameraInfo.IsMultiplePortDevice, selectedStorageConfiguration.DiskId);
                    }
                    catch (NoContactException exception)
                    {
                        if (IsCameraDatabaseWriteError(exception))
                        {
                            Log.Warn("Storage error probably because of camera database write error");

                            // The selected storage is known to be non-null here because the
                            // enclosing condition checked it.
                            storageStatus = selectedStorageConfiguration.IsSDCard
                                                ? StorageStatus.SDCardDatabaseWriteError
                                                : StorageStatus.NetworkShareDatabaseWriteError;
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                var vapixCamera = camera.ToVapixCamera(cameraInfo.IsMultiplePortDevice, cameraInfo.IsMultipleViewDevice);
                // Stream profiles are read last. If any earlier step throws, they stay as the
                // empty sequence.
                streamProfiles = await streamProfileService.GetHighAndLowStreamProfilesAsync(vapixCamera, CancellationToken.None);
            }
            catch (StorageConfigurationException exception)
            {
                // A storage failure resets only the storage status. The configuration status stays
                // Ok, and any record info already read is kept.
                storageStatus = StorageStatus.Unknown;
                Log.Warn(
                    "Storage error for camera {0}, video source {1}, getting configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (RepairableConfigurationException exception)
            {
                status = ConfigurationStatus.ConfigurationError;
                Log.Warn(
                    "Configuration error for camera {0}, video source {1}, getting configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (NoContactException exception)
            {
                status = ConfigurationStatus.NoContact;
                Log.Warn(
                    "No contact on camera {0}, video source {1}, getting configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (InvalidCredentialsException exception)
            {
                status = ConfigurationStatus.InvalidCredentials;
                Log.Warn(
                    "Invalid credentials on camera {0}, video source {1}, getting configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (VapixException exception)
            {
                status = ConfigurationStatus.Error;
                Log.Warn(
                    "Unknown error {0}, video source {1}, getting camera configuration, {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (CameraRemovedException exception)
            {
                status = ConfigurationStatus.Error;
                Log.Warn(
                    "Camera removed {0}, video source {1}, getting camera configuration {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }
            catch (UpgradeStreamProfilesAndActionRulesException exception)
            {
                status = ConfigurationStatus.ConfigurationNeedsUpdate;
                Log.Warn(
                    "Couldn't update Action rules and stream profiles. Camera {0}, video source {1}. {2}",
                    camera.SerialNumber,
                    camera.VideoSourceIndex,
                    exception);
            }

            // Combines whatever storage data was collected before any failure. For example, if the
            // oldest recording lookup failed, the storage list and selected disk are still
            // included.
            var storageConfigurationInfo = new StorageConfigurationInfo(storageStatus, storageConfigurations, selectedStorageConfiguration, oldestRecording);
            
            return new ConfigurationInfo(
                camera,
                status,
                cameraInfo,
                recordInfo,
                storageConfigurationInfo,
                cameraAudioStatus,
                streamProfiles);
        }

        private async Task<CameraConfigurationInfo> GetCameraCapabilitiesInfoAsync(Camera camera)
        {
            // Two sources are awaited one after the other. Cached parameters supply resolutions
            // and feature flags, while the live parameter read supplies model name, firmware
            // version, rotation and view information.
            var cachedParameters = await parametersCache.GetParametersAsync(camera.Id);
            var cameraParameters = await GetCameraParametersAsync(camera);
            // The product short name and firmware version are read with the NameValueCollection
            // indexer, which returns null for a name the device did not return.
            return new CameraConfigurationInfo(
                cameraParameters[Brand.ProdShortName],
                cameraParameters[Firmware.Version],
                cachedParameters.Resolutions,
                cachedParameters.IsMultiplePortDevice,
                this.parametersParser.IsMultipleViewDevice(cameraParameters),
                cachedParameters.HasPirSupport,
                cachedParameters.HasApplicationSupport,
                cachedParameters.HasVmd3Support,
                IsRotationSupported(cameraParameters[Image.Rotation]));
        }

        /// <summary>
        /// Requests a fixed list of parameter names from the device in one call. The returned
        /// collection is what the capability builder indexes and passes to the multiple view check.
        /// </summary>
        private async Task<NameValueCollection> GetCameraParametersAsync(Camera camera)
        {
            var defaultImageNamespace = ImageSource.I(0);
            // A wildcard-style parameter name, so the request is not limited to a single image
            // index.
            const string numberOfView = "Image.*.Enabled";
            string[] paramList =
                {
                    Firmware.Version, Brand.ProdShortName, Image.Rotation, defaultImageNamespace.CameraTiltOrientation,
                    Image.NbrOfViews, numberOfView
                };
            return await paramClient.GetParametersAsync(
                camera.ToVapixDevice(),
                paramList);
        }

        /// <summary>
        /// For example, "180" gives true, while "0", an empty string or null (a parameter the
        /// device did not return) give false. The comparison is an exact string match.
        /// </summary>
        private static bool IsRotationSupported(string rotation)
        {
            return !string.IsNullOrWhiteSpace(rotation) && !rotation.Equals(RotationNotSupported);
        }

        /// <summary>
        /// An empty rule list gives an info with both parts null, which callers treat as the camera
        /// having no record rules. A non-empty list must contain both a continuous and a motion
        /// rule.
        /// </summary>
        private async Task<RecordConfigurationInfo> GetRecordingConfigurationAsync(Camera camera, bool isMultiPortDevice, bool isMultiViewDevice)
        {
            var vapixCamera = camera.ToVapixCamera(isMultiPortDevice, isMultiViewDevice);
            var result = await recordConfigurationService.GetCameraRecordConfigurationAsync(vapixCamera, CancellationToken.None);
            if (result.Any())
            {
                // The continuous rule is looked up first, so if both are missing the exception
                // names the continuous action rule.
                var continuous = GetContinuousRecordingConfiguration(result);
                var motion = GetMotionRecordingConfiguration(result);

                return new RecordConfigurationInfo(continuous, motion);
            }

            return new RecordConfigurationInfo(null, null);
        }

        /// <summary>
        /// The first rule whose type counts as motion or custom is used. A missing one throws
        /// RepairableConfigurationException instead of returning null.
        /// </summary>
        private static CameraRecordConfiguration GetMotionRecordingConfiguration(IEnumerable<CameraRecordConfiguration> result)
        {
            var motion = result.FirstOrDefault(recConf => recConf.RecordingType.IsMotionOrCustomType());
            if (motion == null)
            {
                throw new RepairableConfigurationException("Motion action rule is missing");
            }

            return motion;
        }

        /// <summary>
        /// The first rule with type Continuous is used. Extra continuous rules are ignored.
        /// </summary>
        private static CameraRecordConfiguration GetContinuousRecordingConfiguration(IEnumerable<CameraRecordConfiguration> result)
        {
            var continuous = result.FirstOrDefault(recConf => recConf.RecordingType == RecordingType.Continuous);
            if (continuous == null)
            {
                throw new RepairableConfigurationException("Continuous action rule is missing");
            }

            return continuous;
        }

        /// <summary>
        /// Uses the record rules stored in the configuration, not fresh ones from the device, to
        /// decide what to rewrite.
        /// </summary>
        private Task UpdateCameraStorageConfigurationAsync(StorageConfiguration storageConfiguration, CameraConfiguration configuration)
        {
            var camera = configuration.Camera;
            return this.UpdateStorageInRecordConfigurationAsync(
                storageConfiguration.DiskId,
                configuration.ContinuousRecordConfiguration,
                configuration.MotionRecordConfiguration,
                configuration.IsMultiplePortDevice,
                configuration.IsMultipleViewDevice,
                camera);
        }

        /// <summary>
        /// There are three outcomes. With no stored rules, it installs stream profiles and action
        /// rules for the disk. With rules, it rewrites only those on another disk. If all already
        /// use the disk, it returns a completed task.
        /// </summary>
        private Task UpdateStorageInRecordConfigurationAsync(
            string diskId,
            CameraRecordConfiguration currentContinuous,
            CameraRecordConfiguration currentMotion,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            Camera camera)
        {
            if (currentContinuous != null || currentMotion != null)
            {
                var recordConfigurations = new List<CameraRecordConfiguration>();
                // Example: continuous on disk "A", motion already on disk "B", and the target is
                // "B". Only the continuous rule is copied with "B" and sent.
                if (currentContinuous != null && currentContinuous.StorageId != diskId)
                {
                    // The copy keeps type, profile, enablement, schedules, window and buffers, and
                    // passes null for the last two constructor arguments.
                    recordConfigurations.Add(new CameraRecordConfiguration(
                        currentContinuous.RecordingType,
                        currentContinuous.StreamProfile,
                        diskId,
                        currentContinuous.IsEnabled,
                        currentContinuous.Schedules,
                        currentContinuous.MotionDetectionWindow,
                        currentContinuous.ActiveScheduleIds,
                        currentContinuous.PreBuffer,
                        currentContinuous.PostBuffer,
                        null,
                        null));
                }

                if (currentMotion != null && currentMotion.StorageId != diskId)
                {
                    recordConfigurations.Add(new CameraRecordConfiguration(
                        currentMotion.RecordingType,
                        currentMotion.StreamProfile,
                        diskId,
                        currentMotion.IsEnabled,
                        currentMotion.Schedules,
                        currentMotion.MotionDetectionWindow,
                        currentMotion.ActiveScheduleIds,
                        currentMotion.PreBuffer,
                        currentMotion.PostBuffer,
                        null,
                        null));
                }

                // When nothing needs rewriting, no device call is made.
                if (recordConfigurations.Any())
                {
                    return recordConfigurationService.SetCameraRecordConfigurationsAsync(camera.ToVapixCamera(isMultiplePortDevice, isMultipleViewDevice), recordConfigurations);
                }

                return TaskBuilder.FromIsCompleted();
            }

            // Reached only when neither rule exists. The installation creates the rules on the
            // given disk rather than updating existing ones.
            return this.streamProfileActionRuleInstallation.InstallAsync(camera.ToVapixCamera(isMultiplePortDevice, isMultipleViewDevice), diskId);
        }

        /// <summary>
        /// Only the continuous rule decides the selected storage. The motion rule's storage id is
        /// not consulted.
        /// </summary>
        private static StorageConfiguration GetSelectedStorageConfiguration(
            IEnumerable<StorageConfiguration> configurations,
            RecordConfigurationInfo recordInfo)
        {
            var recordConfig = recordInfo.ContinuousRecordConfiguration;
            // The first storage configuration whose disk id equals the continuous rule's storage
            // id is returned, or null when there is no match or no continuous rule.
            return recordConfig == null ? null : configurations.FirstOrDefault(storage => storage.DiskId == recordConfig.StorageId);
        }

        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1118:ParameterMustNotSpanMultipleLines", Justification = "Suppressing rule to be able to use string.Format for readability.")]
        private static StorageStatus GetStorageStatus(StorageConfiguration configuration)
        {
            // A missing configuration or disk gives NoStorage, which also stops the oldest
            // recording lookup in the callers.
            if (configuration == null || configuration.Disk == null)
            {
                return StorageStatus.NoStorage;
            }

            var disk = configuration.Disk;
            // An SD card counts as healthy only when it is connected, formatted Ext4, not full,
            // not locked and not read-only. For example, a connected card with any other file
            // system gives SDCardError.
            if (configuration.IsSDCard)
            {
                if (disk.Status == DiskConnectionStatus.Connected && disk.FileSystem == DiskFileSystem.Ext4 && !configuration.Disk.IsDiskFull && !configuration.Disk.IsDiskLocked && !configuration.Disk.IsDiskReadOnly)
                {
                    return StorageStatus.SDCard;
                }

                Log.Warn(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Storage error {0}. ConnectionStatus: {1}, IsFull: {2}, IsLocked: {3}, IsReadonly: {4}, FileSystem: {5}",
                        disk.Id,
                        disk.Status,
                        disk.IsDiskFull,
                        disk.IsDiskLocked,
                        disk.IsDiskReadOnly,
                        disk.FileSystem));
                return StorageStatus.SDCardError;
            }

            // A network share needs the same connection and disk flags as an SD card, but no file
            // system check.
            if (configuration.IsNetworkShare)
            {
                if (disk.Status == DiskConnectionStatus.Connected && !configuration.Disk.IsDiskFull && !configuration.Disk.IsDiskLocked && !configuration.Disk.IsDiskReadOnly)
                {
                    return StorageStatus.NetworkShare;
                }

                Log.Warn(
                    "Share storage error ConnectionStatus:{0}, IsFull:{1}, IsLocked:{2}, IsReadonly:{3}",
                    disk.Status,
                    disk.IsDiskFull,
                    disk.IsDiskLocked,
                    disk.IsDiskReadOnly);
                return StorageStatus.NetworkShareError;
            }

            // A disk that is neither an SD card nor a network share gives Unknown, with no warning
            // logged.
            return StorageStatus.Unknown;
        }

        /// <summary>
        /// Searches recordings on the given disk, passing a count of 1. It returns the start time
        /// of the first recording returned, or null when there are none.
        /// </summary>
        private async Task<DateTime?> GetOldestRecordingAsync(Camera camera, bool isMultiplePortDevice, string diskId)
        {
            var options = new SearchOptions(null, null, diskId, 1, null, true);
            // The recording search is addressed by video source, with the multi-port flag passed
            // alongside.
            var recordings = await recordingClient.ListRecordingsAsync(camera.ToVapixVideoSource(), isMultiplePortDevice, options, CancellationToken.None);
            return recordings.FirstOrDefault()?.StartTime;
        }

        /// <summary>
        /// A direct pass-through whose result becomes newStorageConfiguration. Its DiskId is then
        /// written into each camera's record rules.
        /// </summary>
        private async Task<StorageConfiguration> SetDeviceStorageConfigurationAsync(StorageConfiguration storageConfiguration, Camera camera)
        {
            return await storageConfigurationService.SetStorageConfigurationAsync(storageConfiguration, camera);
        }

        /// <summary>
        /// True only when the inner exception is a WebException with status ProtocolError and an
        /// HttpWebResponse with status 400. For example, a 401 response or a timeout returns false.
        /// </summary>
        private static bool IsCameraDatabaseWriteError(NoContactException e)
        {
            var webException = e.InnerException as WebException;
            if (webException != null)
            {
                var response = webException.Response as HttpWebResponse;
                if (response != null && webException.Status == WebExceptionStatus.ProtocolError && response.StatusCode == HttpStatusCode.BadRequest)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Profiles are updated one at a time in order, and the first failure stops the loop.
        /// Profiles updated before it stay changed on the device, while the returned status reports
        /// the failure.
        /// </summary>
        private async Task<ConfigurationStatus> UpdateStreamProfilesOnCameraAsync(VapixDevice device, IEnumerable<StreamProfile> streamProfiles)
        {
            try
            {
                // An empty sequence makes no device calls and returns Ok.
                foreach (var streamProfile in streamProfiles)
                {
                    await streamProfileService.UpdateStreamProfileAsync(device, streamProfile, CancellationToken.None);
                }
            }
            catch (NoContactException exception)
            {
                Log.Warn("No contact exception for camera {0} while setting stream profiles. {1}", device.Address, exception);
                return ConfigurationStatus.NoContact;
            }
            catch (InvalidCredentialsException exception)
            {
                Log.Warn("Invalid credentials for camera {0} while setting stream profiles. {1}", device.Address, exception);
                return ConfigurationStatus.InvalidCredentials;
            }
            catch (VapixException exception)
            {
                Log.Warn("Unknown error on camera {0} while setting stream profiles. {1}", device.Address, exception);
                return ConfigurationStatus.Error;
            }

            return ConfigurationStatus.Ok;
        }

        /// <summary>
        /// Copies the capability fields straight from an existing configuration, so the storage
        /// path can build a ConfigurationInfo without querying the device again.
        /// </summary>
        private static CameraConfigurationInfo CreateCameraConfigurationInfo(CameraConfiguration configuration)
        {
            return new CameraConfigurationInfo(
                    configuration.ModelName,
                    configuration.FirmwareVersion,
                    configuration.Resolutions,
                    configuration.IsMultiplePortDevice,
                    configuration.IsMultipleViewDevice,
                    configuration.HasPirSupport,
                    configuration.HasApplicationSupport,
                    configuration.HasVmd3Support,
                    configuration.IsRotationSupported);
        }
    }
}

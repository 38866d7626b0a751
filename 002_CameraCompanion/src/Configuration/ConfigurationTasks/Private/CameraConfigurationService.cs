/*
 * Keeps one configuration per camera and tells the observers registered for that camera each time
 * a new one is stored. Each change method takes the stored configuration, or reads it from the
 * camera through the task builder when there is none. It passes the configuration through one or
 * more task builder or service calls, each returning the next configuration, and stores the last
 * one with Update, which notifies the observers. Both dictionaries are shared by all callers and
 * guarded by syncRoot. Methods that change the camera through other services, or repair it, end
 * with a refresh that reads the configuration from the camera again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    /// <summary>
    /// Keeps the configuration of each camera as last read or changed, tells the camera's observers each time it
    /// changes, and carries out each change on the camera through the configuration tasks.
    /// </summary>
    internal class CameraConfigurationService : ICameraConfigurationService, ICameraConfigurationAdapterService
    {
        private readonly IConfigurationTaskBuilder configurationTaskBuilder;
        private readonly IRotationService rotationService;
        private readonly IVideoStreamOverlayService videoStreamOverlayService;
        private readonly IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation;
        private readonly IVmd3ApplicationService vmd3ApplicationService;
        private readonly ICameraService cameraService;
        private readonly IStorageConfigurationService storageConfigurationService;
        /// <summary>
        /// Guards both dictionaries. It is held only while they are read or written, never across
        /// an await or an observer call.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Entries are added or replaced only in Update and are never removed, so a camera stays
        /// here once its configuration has been read.
        /// </summary>
        private readonly Dictionary<Camera, CameraConfiguration> configurations = new Dictionary<Camera, CameraConfiguration>();
        /// <summary>
        /// One list per camera without duplicates. A camera's entry is removed when its last
        /// observer unregisters.
        /// </summary>
        private readonly Dictionary<Camera, List<ICameraConfigurationObserver>> observers = new Dictionary<Camera, List<ICameraConfigurationObserver>>();

        public CameraConfigurationService(
            IConfigurationTaskBuilder configurationTaskBuilder,
            IRotationService rotationService,
            IVideoStreamOverlayService videoStreamOverlayService,
            IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation,
            IVmd3ApplicationService vmd3ApplicationService,
            ICameraService cameraService,
            IStorageConfigurationService storageConfigurationService)
        {
            this.configurationTaskBuilder = configurationTaskBuilder;
            this.rotationService = rotationService;
            this.videoStreamOverlayService = videoStreamOverlayService;
            this.streamProfileActionRuleInstallation = streamProfileActionRuleInstallation;
            this.vmd3ApplicationService = vmd3ApplicationService;
            this.cameraService = cameraService;
            this.storageConfigurationService = storageConfigurationService;
        }

        /// <summary>
        /// A new observer is told the stored configuration at once. If none is stored yet, a
        /// refresh is started and the observer hears of it through Update. Registering the same
        /// observer twice adds it once but still triggers the first notification or refresh.
        /// </summary>
        public void RegisterConfigurationObserver(Camera camera, ICameraConfigurationObserver observer)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(observer);

            CameraConfiguration known;
            lock (syncRoot)
            {
                List<ICameraConfigurationObserver> list;
                if (!observers.TryGetValue(camera, out list))
                {
                    list = new List<ICameraConfigurationObserver>();
                    observers.Add(camera, list);
                }

                if (!list.Contains(observer))
                {
                    list.Add(observer);
                }

                // Read under the same lock as the registration, so a configuration stored by
                // Update after this point reaches the observer through its list.
                configurations.TryGetValue(camera, out known);
            }

            if (known != null)
            {
                observer.CameraConfigurationUpdated(known);
            }
            else
            {
                // Not awaited, so this method returns before the camera is read. The observer is
                // notified later, from Update.
                RefreshConfigurationAsync(camera).FailOnFaulted();
            }
        }

        /// <summary>
        /// An unknown camera or observer is ignored. Removing the last observer drops the camera's
        /// list; Register creates a new one.
        /// </summary>
        public void UnregisterConfigurationObserver(Camera camera, ICameraConfigurationObserver observer)
        {
            lock (syncRoot)
            {
                List<ICameraConfigurationObserver> list;
                if (observers.TryGetValue(camera, out list))
                {
                    list.Remove(observer);
                    if (list.Count == 0)
                    {
                        observers.Remove(camera);
                    }
                }
            }
        }

        public IEnumerable<CameraConfiguration> GetCameraConfigurations(string serialNumber)
        {
            lock (syncRoot)
            {
                // Copied under the lock, so callers can enumerate it while Update changes the
                // dictionary. Only stored configurations are searched, so cameras never read give
                // nothing.
                return configurations.Values.Where(configuration => configuration.Camera.SerialNumber == serialNumber).ToList();
            }
        }

        public async Task RefreshConfigurationAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);
            // Always reads from the camera, ignoring the stored configuration, then replaces it
            // and notifies observers.
            Update(await configurationTaskBuilder.GetCameraConfigurationAsync(camera));
        }

        /// <summary>
        /// Repairs what the configuration check reports; where it cannot (no storage, no contact, wrong password) the
        /// refreshed status tells the user.
        /// </summary>
        public async Task RepairConfigurationErrorAsync(Camera camera)
        {
            // Uses the stored configuration when there is one, so the port and view flags passed
            // below come from the last read.
            var configuration = await GetConfigurationAsync(camera);
            Log.Info("Repairs the stream profiles and recording rules of {0}", camera);
            try
            {
                // First of the selected storage, the continuous rule's storage, then the default
                // disk. Example: with no selected storage and no continuous rule,
                // GetDefaultDiskIdAsync is asked, and its exception for a camera without storage
                // is caught below.
                var diskId = configuration.SelectedStorageConfiguration?.DiskId
                    ?? configuration.ContinuousRecordConfiguration?.StorageId
                    ?? await GetDefaultDiskIdAsync(camera);
                await streamProfileActionRuleInstallation.RepairAsync(
                    camera.ToVapixCamera(configuration.IsMultiplePortDevice, configuration.IsMultipleViewDevice),
                    diskId);
            }
            catch (Exception exception) when (exception is StorageConfigurationException || exception is VapixException)
            {
                // Only storage and VAPIX failures are logged here. Any other exception propagates
                // and skips the refresh.
                Log.Warn("Could not repair the configuration of {0}: {1}", camera, exception.Message);
            }

            // Runs after a repair or a caught failure, so the status shown comes from the camera
            // as it now is.
            await RefreshConfigurationAsync(camera);
        }

        public async Task RotateAsync(Camera camera, RotateDirection direction)
        {
            var configuration = await GetConfigurationAsync(camera);
            Update(await rotationService.RotateAsync(camera, configuration, direction));
        }

        public Task<OverlaySettings> GetOverlaySettingsAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);
            // Read from the service each time; nothing is stored and no observer is told.
            return videoStreamOverlayService.GetOverlaySettingsAsync(camera);
        }

        public async Task SetVideoStreamOverlay(Camera camera, OverlaySettings overlaySettings)
        {
            // The camera is checked inside GetConfigurationAsync.
            Parameter.RequiresNotNull(overlaySettings);
            var configuration = await GetConfigurationAsync(camera);
            Update(await videoStreamOverlayService.SetVideoStreamOverlayAsync(camera, configuration, overlaySettings));
        }

        public async Task SetCameraRecordConfigurationAsync(CameraRecordConfiguration recordConfiguration, Camera camera)
        {
            Parameter.RequiresNotNull(recordConfiguration);
            var configuration = await GetConfigurationAsync(camera);
            Update(await configurationTaskBuilder.SetCameraRecordConfigurationAsync(recordConfiguration, configuration));
        }

        public async Task SetCameraRecordConfigurationsAsync(IEnumerable<CameraRecordConfiguration> recordConfigurations, Camera camera, UpdateStreamProfileParameters streamProfileParameters)
        {
            Parameter.RequiresNotNull(recordConfigurations);
            var configuration = await GetConfigurationAsync(camera);
            // The stream profiles are set first, so each schedule call builds on a configuration
            // that already has them.
            if (streamProfileParameters != null)
            {
                configuration = await configurationTaskBuilder.SetStreamProfilesAsync(streamProfileParameters.StreamProfiles, configuration);
            }

            foreach (var recordConfiguration in recordConfigurations)
            {
                // Each call takes the configuration returned by the one before, so no step works
                // from a configuration older than the previous step's result.
                configuration = streamProfileParameters != null
                    ? await configurationTaskBuilder.SetScheduleConfigurationAsync(recordConfiguration, configuration, streamProfileParameters)
                    : await configurationTaskBuilder.SetCameraRecordConfigurationAsync(recordConfiguration, configuration);
            }

            // Observers are told once, at the end. If any step throws, nothing is stored and
            // observers are not told.
            Update(configuration);
        }

        public async Task<MotionDetectionWindow> GetOrAddMotionDetectionWindowAsync(Camera camera)
        {
            var configuration = await GetConfigurationAsync(camera);
            // The returned window is not stored, and the configuration is not updated even when a
            // window was added.
            return await configurationTaskBuilder.GetOrAddDefaultMotionDetectionWindowAsync(configuration);
        }

        public async Task InstallAndStartEnhancedVideoMotionAsync(Camera camera, MotionDetectionWindow motionDetectionWindow)
        {
            Parameter.RequiresNotNull(camera);
            Log.Info("Installs and starts enhanced video motion detection on {0}", camera);
            await vmd3ApplicationService.InstallAndStartAsync(camera.ToVapixDevice(), CancellationToken.None);
            // Read again from the camera so the stored configuration shows the motion detection
            // application as it now is.
            await RefreshConfigurationAsync(camera);
        }

        public async Task StopEnhancedVideoMotionAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);
            Log.Info("Stops enhanced video motion detection on {0}", camera);
            await vmd3ApplicationService.StopAsync(camera.ToVapixDevice(), CancellationToken.None);
            // As after installing, the configuration is read again from the camera.
            await RefreshConfigurationAsync(camera);
        }

        public async Task DeactivateRecordConfigurationsAsync(Camera camera)
        {
            var configuration = await GetConfigurationAsync(camera);
            // Only rules enabled in the stored configuration are disabled. Each disabled copy is
            // passed to the builder in turn, chaining the configuration.
            foreach (var recordConfiguration in EnabledRecordConfigurations(configuration))
            {
                configuration = await configurationTaskBuilder.SetCameraRecordConfigurationAsync(Convert.ToDisabledConfiguration(recordConfiguration), configuration);
            }

            Update(configuration);
        }

        public async Task RestartRecordingRulesAsync(IEnumerable<Camera> cameras)
        {
            Parameter.RequiresNotNull(cameras);
            // The cameras are copied first and handled one after another. A failure stops the
            // rest.
            foreach (var camera in cameras.ToList())
            {
                await RestartRecordingRulesAsync(camera);
            }
        }

        public async Task SetSDCardStorageConfigurationsAsync(IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> storageConfigurations)
        {
            Parameter.RequiresNotNull(storageConfigurations);
            foreach (var storage in storageConfigurations)
            {
                var current = new List<CameraConfiguration>();
                // Ids with no camera in the camera service are skipped. Example: a storage listing
                // cameras A and B, where only A is known, sends just A's configuration.
                foreach (var camera in cameraService.Cameras.Where(c => storage.Value.Contains(c.Id)))
                {
                    current.Add(await GetConfigurationAsync(camera));
                }

                // A storage with no matching camera makes no builder call.
                if (current.Count == 0)
                {
                    continue;
                }

                // The builder returns the configurations it changed. Each is stored and its
                // observers are told.
                foreach (var configuration in await configurationTaskBuilder.SetStorageConfigurationAsync(storage.Key, current))
                {
                    Update(configuration);
                }
            }
        }

        public async Task SetNetworkShareStorageConfigurationAsync(StorageConfiguration storageConfiguration, Camera camera)
        {
            Parameter.RequiresNotNull(storageConfiguration);
            var configuration = await GetConfigurationAsync(camera);
            // Uses the same builder call as SD cards, with a list of one configuration.
            foreach (var changed in await configurationTaskBuilder.SetStorageConfigurationAsync(storageConfiguration, new List<CameraConfiguration> { configuration }))
            {
                Update(changed);
            }
        }

        public async Task SetStreamProfilesAndRestartRecordingsAsync(UpdateStreamProfileParameters parameters)
        {
            Parameter.RequiresNotNull(parameters);
            var configuration = await GetConfigurationAsync(parameters.Camera);
            // Profiles first, then the optional switch of the low rule, each building on the
            // result of the step before.
            configuration = await configurationTaskBuilder.SetStreamProfilesAsync(parameters.StreamProfiles, configuration);
            if (parameters.IsSwitchingLowActionRuleOnOrOff)
            {
                configuration = await configurationTaskBuilder.SetLowActionRuleSwitchAsync(configuration, parameters);
            }

            // Stored before the restart, so observers see the new profiles even if the restart
            // fails. The restart reads the camera again and stores its own result.
            Update(configuration);
            await RestartRecordingRulesAsync(parameters.Camera);
        }

        public async Task SetCameraAudioAsync(bool enableAudio, Camera camera)
        {
            var configuration = await GetConfigurationAsync(camera);
            Update(await configurationTaskBuilder.SetAudioAsync(enableAudio, configuration));
        }

        /// <summary>
        /// The storage to record to when the camera's recording rules name none: its SD card, else its network share.
        /// </summary>
        private async Task<string> GetDefaultDiskIdAsync(Camera camera)
        {
            var storages = await storageConfigurationService.RetrieveStorageConfigurationsAsync(camera, CancellationToken.None);
            // An SD card is preferred, else the first storage listed. Example: a share followed by
            // an SD card gives the SD card. An empty list throws.
            var storage = storages.FirstOrDefault(s => s.IsSDCard) ?? storages.FirstOrDefault();
            if (storage == null)
            {
                // Caught in RepairConfigurationErrorAsync, where it is logged and the status is
                // refreshed.
                throw new StorageConfigurationException("The camera " + camera.SerialNumber + " has no storage to record to");
            }

            return storage.DiskId;
        }

        private static IEnumerable<CameraRecordConfiguration> EnabledRecordConfigurations(CameraConfiguration configuration)
        {
            // Only the continuous and motion rules are looked at; null or disabled ones are left
            // out. ToList fixes the list at the time of the call, so both loops in
            // RestartRecordingRulesAsync walk the same rules.
            return new[] { configuration.ContinuousRecordConfiguration, configuration.MotionRecordConfiguration }
                .Where(recordConfiguration => recordConfiguration != null && recordConfiguration.IsEnabled)
                .ToList();
        }

        /// <summary>
        /// Turns the camera's active recording rules off and on again, so that they start anew. The rules are read from
        /// the camera first, since setting a rule sets its stream profile as the rule has it.
        /// </summary>
        private async Task RestartRecordingRulesAsync(Camera camera)
        {
            var configuration = await configurationTaskBuilder.GetCameraConfigurationAsync(camera);
            var enabled = EnabledRecordConfigurations(configuration);
            // Every rule is disabled before any is enabled again. Example: continuous enabled and
            // motion disabled gives one disable call, then one enable call.
            foreach (var recordConfiguration in enabled)
            {
                configuration = await configurationTaskBuilder.SetCameraRecordConfigurationAsync(Convert.ToDisabledConfiguration(recordConfiguration), configuration);
            }

            foreach (var recordConfiguration in enabled)
            {
                // The rules from the first read still have IsEnabled set, so setting them again
                // turns them back on.
                configuration = await configurationTaskBuilder.SetCameraRecordConfigurationAsync(recordConfiguration, configuration);
            }

            Update(configuration);
        }

        private async Task<CameraConfiguration> GetConfigurationAsync(Camera camera)
        {
            Parameter.RequiresNotNull(camera);
            lock (syncRoot)
            {
                CameraConfiguration known;
                // A stored configuration is returned without contacting the camera, even if the
                // camera has changed since.
                if (configurations.TryGetValue(camera, out known))
                {
                    return known;
                }
            }

            // On a miss the camera is read and the result stored. Two callers missing at once both
            // read, and the later Update wins.
            var configuration = await configurationTaskBuilder.GetCameraConfigurationAsync(camera);
            Update(configuration);
            return configuration;
        }

        private void Update(CameraConfiguration configuration)
        {
            List<ICameraConfigurationObserver> toTell;
            lock (syncRoot)
            {
                // Replaces any earlier configuration of the camera.
                configurations[configuration.Camera] = configuration;
                List<ICameraConfigurationObserver> list;
                // The observer list is copied under the lock, so observers can register or
                // unregister during the calls below.
                toTell = observers.TryGetValue(configuration.Camera, out list) ? list.ToList() : new List<ICameraConfigurationObserver>();
            }

            // Observers are called after the lock is released, on the calling thread, in
            // registration order.
            foreach (var observer in toTell)
            {
                observer.CameraConfigurationUpdated(configuration);
            }
        }
    }
}

/*
 * Binds one camera's continuous and motion recording settings to the UI and writes the user's
 * changes back to the device through the camera configuration service. Update loads a
 * CameraConfiguration snapshot into private fields and raises change notifications for every
 * property, and the display properties are computed from those fields. Ticking a checkbox starts
 * an async call that re-sends one record configuration with only its enabled flag changed. The two
 * settings commands open a profile dialog, and on confirmation either disable the edited profile
 * or rebuild it, and possibly the other profile when shared schedules were edited. The motion
 * detection window field is shared state that the activation and dialog paths refresh before
 * record configurations are built from it.
 */
namespace CameraCompanion.Components.Configuration.Cameras
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using Telvonex.Vapix;
    using Telvonex.Vapix.ActionRules;
    using Telvonex.Vapix.ActionRules.Events;
    using CameraCompanion.Recordings.Schedules;
    using CameraCompanion.Recordings.Profiles;
    using Components.Configuration.Cameras.VideoSettings;
    using CameraCompanion.Recordings.Profiles.Settings;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Recordings.MotionDetection.Vmd1;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    // using Services.Components.RecordSchedule; (no such namespace in the tree; its types are in the lines above)
    // using Services.Components.StreamProfiles; (no such namespace in the tree; its types are in the lines above)
    // using Services.Components.Storage; (no such namespace in the tree; its types are in the lines above)

    internal class RecordingSettingsViewModel : ViewModelBase, IRecordingSettingsViewModel
    {
        /// <summary>
        /// Read once from the stream profile settings service; a stream profile whose name contains
        /// it is described with the high-profile text, and any other with the low-profile text.
        /// </summary>
        private readonly string highProfileNamePrefix;

        private readonly ICameraConfigurationService cameraConfigurationService;

        private readonly IDefaultMotionBuffersSetting defaultMotionBuffersSetting;

        private readonly IViewService viewService;

        /// <summary>
        /// Called with the camera before any recording is switched on, from the checkboxes and from
        /// a confirmed dialog with recording enabled.
        /// </summary>
        private readonly Action<Camera> concurrentRecordingsWarnAction;

        private readonly Func<ProfileDialogParameters, IProfileDialogViewModel> profileDialogViewModelProvider;

        private readonly IActionRuleService actionRuleService;

        /// <summary>
        /// Set by the constructor and replaced on each Update with the camera carried by the new
        /// configuration.
        /// </summary>
        private Camera camera;

        /// <summary>
        /// Only Ok lets the active flags come from the device configuration and lets the settings
        /// dialogs open; CameraUnsupported disables the whole view.
        /// </summary>
        private ConfigurationStatus configurationStatus;

        private CameraRecordConfiguration continuousRecordConfiguration;

        private bool hasApplicationSupport;

        private bool hasVmd3Support;

        private bool hasPirSupport;

        private bool isMultiViewDevice;

        private bool isMultiPortDevice;

        /// <summary>
        /// Shared by every record configuration this class builds; refreshed from Update,
        /// ActivateMotionAsync and GetMotionDetectionWindowAsync, and otherwise keeps its last
        /// value.
        /// </summary>
        private MotionDetectionWindow motionDetectionWindow;

        private CameraRecordConfiguration motionRecordConfiguration;

        private IEnumerable<Resolution> resolutions;

        private StorageConfiguration selectedStorage;

        private StorageStatus storageStatus;

        private IEnumerable<StreamProfile> streamProfiles;

        public RecordingSettingsViewModel(
            Camera camera,
            Action<Camera> concurrentRecordingsWarnAction,
            IViewService viewService,
            ICameraConfigurationService cameraConfigurationService,
            IStreamProfileSettingsService streamProfileSettingsService,
            IDefaultMotionBuffersSetting defaultMotionBuffersSetting,
            Func<ProfileDialogParameters, IProfileDialogViewModel> profileDialogViewModelProvider,
            IActionRuleService actionRuleService)
        {
            // Only the camera and the warn action are checked here; the services are stored as
            // given.
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(concurrentRecordingsWarnAction);
            this.camera = camera;
            this.concurrentRecordingsWarnAction = concurrentRecordingsWarnAction;
            this.viewService = viewService;
            this.cameraConfigurationService = cameraConfigurationService;
            this.profileDialogViewModelProvider = profileDialogViewModelProvider;
            this.actionRuleService = actionRuleService;
            this.defaultMotionBuffersSetting = defaultMotionBuffersSetting;
            // Starts empty so a dialog opened before the first Update gets an empty list rather
            // than null.
            this.resolutions = Enumerable.Empty<Resolution>();
            // Both commands can execute only while storage is an SD card or network share and the
            // configuration status is Ok.
            this.ContinuousSettingsCommand = new RelayCommand(() => OpenProfileDialog(RecordingType.Continuous), () => CanOpenRecordingsSettingsDialog);
            // The motion command opens the dialog with the current motion recording type, falling
            // back to video motion when no motion configuration is loaded.
            this.MotionSettingsCommand = new RelayCommand(() => OpenProfileDialog(GetMotionRecordingType()), () => CanOpenRecordingsSettingsDialog);
            this.highProfileNamePrefix = streamProfileSettingsService.GetDefaultHighProfileNamePrefix();
        }

        public string ContinuousFrameRate
        {
            get
            {
                if (this.continuousRecordConfiguration == null || this.continuousRecordConfiguration.StreamProfile == null)
                {
                    return string.Empty;
                }

                // A frame rate of 0 is shown as the localized maximum-frame-rate text; any other
                // value is formatted with the invariant culture, so 15 becomes "15".
                return this.continuousRecordConfiguration.StreamProfile.FrameRate == 0 ? Properties.Resources.MaxFrameRate : this.continuousRecordConfiguration.StreamProfile.FrameRate.ToString(CultureInfo.InvariantCulture);
            }
        }

        public Visibility ContinuousInactiveVisibility => this.IsContinuousActive ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Gets a name for the current continuous high-low profile configuration.
        /// </summary>
        public string ContinuousProfileDescription
        {
            get
            {
                if (this.continuousRecordConfiguration == null || this.continuousRecordConfiguration.StreamProfile == null)
                {
                    return string.Empty;
                }

                // The match is an ordinal, case-sensitive substring test on the stream profile
                // name; both branches format the same resolution and frame rate strings, and only
                // the resource template differs.
                if (this.continuousRecordConfiguration.StreamProfile.Name.Contains(this.highProfileNamePrefix))
                {
                    return Properties.ResourcesExtension.FormatUI(Properties.Resources.RecordingSettingViewModel_HighProfile, this.ContinuousResolution, this.ContinuousFrameRate);
                }
                else
                {
                    return Properties.ResourcesExtension.FormatUI(Properties.Resources.RecordingSettingViewModel_LowProfile, this.ContinuousResolution, this.ContinuousFrameRate);
                }
            }
        }

        public string ContinuousResolution
        {
            get
            {
                if (this.continuousRecordConfiguration == null || this.continuousRecordConfiguration.StreamProfile == null)
                {
                    return string.Empty;
                }

                // Relies on the resolution type's ToString for display; an empty string is
                // returned only when there is no configuration or stream profile.
                return this.continuousRecordConfiguration.StreamProfile.VideoResolution.ToString();
            }
        }

        public ICommand ContinuousSettingsCommand { get; }

        public Visibility ContinuousSettingsVisibility => this.IsContinuousActive ? Visibility.Visible : Visibility.Collapsed;

        public string CurrentContinuousSchedules => GetActiveSchedules(this.continuousRecordConfiguration);

        public string CurrentMotionSchedules => GetActiveSchedules(this.motionRecordConfiguration);

        /// <summary>
        /// Assigned only by Update, from whichever record configuration is present; it remains null
        /// until an Update supplies one.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This is view model used for binding")]
        public IEnumerable<string> EnabledActionRuleNames { get; private set; }

        /// <summary>
        /// Holds the user's last choice for continuous recording; it is shown instead of the device
        /// state whenever the configuration status is not Ok.
        /// </summary>
        public bool IsContinuousTicked { get; private set; }
        
        public bool IsMotionTicked { get; private set; }

        /// <summary>
        /// Backs the CanExecute of both settings commands.
        /// </summary>
        private bool CanOpenRecordingsSettingsDialog
        {
            get
            {
                if ((this.storageStatus == StorageStatus.SDCard || this.storageStatus == StorageStatus.NetworkShare) && this.configurationStatus == ConfigurationStatus.Ok)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsContinuousActive
        {
            get
            {
                // With no usable device configuration the checkbox echoes the user's last tick, so
                // the UI does not jump back while the device is unreachable or unconfigured.
                if (this.configurationStatus != ConfigurationStatus.Ok)
                {
                    return this.IsContinuousTicked;
                }

                return this.continuousRecordConfiguration != null && this.continuousRecordConfiguration.IsEnabled;
            }

            set
            {
                // The tick is stored first so the getter reflects it at once, then the device
                // write is started without awaiting and handed to FailOnFaulted.
                this.IsContinuousTicked = value;
                this.ActivateContinuousAsync(value).FailOnFaulted();
            }
        }

        public bool IsEnabled => this.configurationStatus != ConfigurationStatus.CameraUnsupported;

        public bool IsMotionActive
        {
            get
            {
                if (this.configurationStatus != ConfigurationStatus.Ok)
                {
                    return this.IsMotionTicked;
                }

                if (this.motionRecordConfiguration != null)
                {
                    // A video motion configuration counts as active only once a motion detection
                    // window exists; other motion types use the enabled flag directly.
                    if (this.motionRecordConfiguration.RecordingType != RecordingType.VideoMotion || this.motionDetectionWindow != null)
                    {
                        return this.motionRecordConfiguration.IsEnabled;
                    }
                }

                return false;
            }

            set
            {
                // Same pattern as the continuous setter: remember the tick, then start the device
                // update without awaiting it.
                this.IsMotionTicked = value;
                this.ActivateMotionAsync(value).FailOnFaulted();
            }
        }

        public string MotionFrameRate
        {
            get
            {
                if (this.motionRecordConfiguration == null || this.motionRecordConfiguration.StreamProfile == null)
                {
                    return string.Empty;
                }

                return this.motionRecordConfiguration.StreamProfile.FrameRate == 0 ? Properties.Resources.MaxFrameRate : this.motionRecordConfiguration.StreamProfile.FrameRate.ToString(CultureInfo.InvariantCulture);
            }
        }

        public Visibility MotionInactiveVisibility => this.IsMotionActive ? Visibility.Collapsed : Visibility.Visible;

        public string MotionProfileDescription
        {
            get
            {
                if (this.motionRecordConfiguration == null || this.motionRecordConfiguration.StreamProfile == null)
                {
                    return string.Empty;
                }

                // Mirrors ContinuousProfileDescription for the motion stream profile.
                if (this.motionRecordConfiguration.StreamProfile.Name.Contains(this.highProfileNamePrefix))
                {
                    return Properties.ResourcesExtension.FormatUI(Properties.Resources.RecordingSettingViewModel_HighProfile, this.MotionResolution, this.MotionFrameRate);
                }
                else
                {
                    return Properties.ResourcesExtension.FormatUI(Properties.Resources.RecordingSettingViewModel_LowProfile, this.MotionResolution, this.MotionFrameRate);
                }
            }
        }

        public string MotionResolution
        {
            get
            {
                if (this.motionRecordConfiguration == null || this.motionRecordConfiguration.StreamProfile == null)
                {
                    return string.Empty;
                }

                return this.motionRecordConfiguration.StreamProfile.VideoResolution.ToString();
            }
        }

        public ICommand MotionSettingsCommand { get; }

        public Visibility MotionSettingsVisibility => this.IsMotionActive ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RecordingSettingsVisibility
        {
            get
            {
                // Unlike RecordingDetailsVisibility, this also stays visible for
                // CameraUnsupported, so the section shows while IsEnabled keeps it disabled.
                if ((this.storageStatus == StorageStatus.SDCard || this.storageStatus == StorageStatus.NetworkShare) && (this.configurationStatus == ConfigurationStatus.Ok || this.configurationStatus == ConfigurationStatus.CameraUnsupported))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility RecordingDetailsVisibility
        {
            get
            {
                if ((this.storageStatus == StorageStatus.SDCard || this.storageStatus == StorageStatus.NetworkShare) && (this.configurationStatus == ConfigurationStatus.Ok))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Replaces all cached device state with the given snapshot and then refreshes every
        /// binding; the snapshot and its resolutions must not be null.
        /// </summary>
        public void Update(CameraConfiguration cameraConfiguration)
        {
            Log.Info("Updating view model with new camera configuration.");
            Parameter.RequiresNotNull(cameraConfiguration);
            Parameter.RequiresNotNull(cameraConfiguration.Resolutions);
            this.camera = cameraConfiguration.Camera;
            this.configurationStatus = cameraConfiguration.Status;
            this.continuousRecordConfiguration = cameraConfiguration.ContinuousRecordConfiguration;
            this.motionRecordConfiguration = cameraConfiguration.MotionRecordConfiguration;
            this.selectedStorage = cameraConfiguration.SelectedStorageConfiguration;
            // The resolutions are copied into a list so the dialog later works on this snapshot,
            // not on a sequence that could be re-enumerated.
            this.resolutions = cameraConfiguration.Resolutions.ToList();
            this.storageStatus = cameraConfiguration.StorageStatus;
            this.hasPirSupport = cameraConfiguration.HasPirSupport;
            this.hasApplicationSupport = cameraConfiguration.HasApplicationSupport;
            this.hasVmd3Support = cameraConfiguration.HasVmd3Support;
            this.isMultiPortDevice = cameraConfiguration.IsMultiplePortDevice;
            this.isMultiViewDevice = cameraConfiguration.IsMultipleViewDevice;
            this.streamProfiles = cameraConfiguration.StreamProfiles;
            
            // Ticked flags are synchronised from the device only when the status is Ok; otherwise
            // the user's previous ticks are kept and reported by the active getters.
            if (this.configurationStatus == ConfigurationStatus.Ok)
            {
                if (this.continuousRecordConfiguration != null)
                {
                    this.IsContinuousTicked = this.continuousRecordConfiguration.IsEnabled;
                }

                if (this.motionRecordConfiguration != null)
                {
                    this.IsMotionTicked = this.motionRecordConfiguration.IsEnabled;
                }
            }

            // continuous and motion have the same action rules - just setting for which one is not null
            if (cameraConfiguration.ContinuousRecordConfiguration != null)
            {
                // Continuous takes precedence; when neither configuration is present the previous
                // rule names stay unchanged.
                this.EnabledActionRuleNames = cameraConfiguration.ContinuousRecordConfiguration.EnabledActionRuleNames;
            }
            else if (cameraConfiguration.MotionRecordConfiguration != null)
            {
                this.EnabledActionRuleNames = cameraConfiguration.MotionRecordConfiguration.EnabledActionRuleNames;               
            }

            if (this.motionRecordConfiguration != null)
            {
                // When the snapshot has no motion configuration, the previously known detection
                // window is kept.
                this.motionDetectionWindow = this.motionRecordConfiguration.MotionDetectionWindow;
            }

            // Raised last so that bindings read the fully updated fields rather than a
            // half-applied snapshot.
            this.NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Re-sends the continuous configuration unchanged except for its enabled flag; continuous
        /// recordings carry no detection window, and CreateRecordConfiguration gives them zero
        /// buffers.
        /// </summary>
        private async Task ActivateContinuousAsync(bool isActive)
        {
            if (isActive)
            {
                // The warning is raised only when switching on, never when switching off.
                this.concurrentRecordingsWarnAction(this.camera);
            }

            var recordConfiguration = this.CreateRecordConfiguration(
                isActive,
                RecordingType.Continuous,
                this.continuousRecordConfiguration.StreamProfile,
                this.continuousRecordConfiguration.Schedules,
                this.continuousRecordConfiguration.ActiveScheduleIds,
                null,
                this.continuousRecordConfiguration.ConditionDescriptions,
                this.continuousRecordConfiguration.EnabledActionRuleNames);

            // ConfigureAwait(false) lets the write resume off the UI thread; nothing after it
            // touches UI state.
            await this.cameraConfigurationService.SetCameraRecordConfigurationAsync(recordConfiguration, this.camera).ConfigureAwait(false);
        }

        /// <summary>
        /// Activates or deactivates motion, updates appropriate motion detection window on device.
        /// </summary>
        /// <param name="isActive">Indicates if we want to activate motion.</param>
        private async Task ActivateMotionAsync(bool isActive)
        {
            if (isActive)
            {
                this.concurrentRecordingsWarnAction(this.camera);
            }

            // Only enabling a video motion configuration needs a detection window, which is
            // fetched or created on the device before the configuration is sent.
            if (isActive && this.motionRecordConfiguration.RecordingType == RecordingType.VideoMotion)
            {
                try
                {
                    this.motionDetectionWindow = await this.cameraConfigurationService.GetOrAddMotionDetectionWindowAsync(this.camera).ConfigureAwait(false);
                }
                catch (VapixException exception)
                {
                    // A device error here is only logged; the configuration is still sent with
                    // whatever window was known before.
                    Log.Warn("Unable to set motion: {0}", exception);
                }
            }

            var recordConfiguration = this.CreateRecordConfiguration(
                isActive,
                this.motionRecordConfiguration.RecordingType,
                this.motionRecordConfiguration.StreamProfile,
                this.motionRecordConfiguration.Schedules,
                this.motionRecordConfiguration.ActiveScheduleIds,
                this.motionDetectionWindow,
                this.motionRecordConfiguration.ConditionDescriptions,
                this.motionRecordConfiguration.EnabledActionRuleNames);
            // Sends the configuration even if fetching the window failed above.
            await this.cameraConfigurationService.SetCameraRecordConfigurationAsync(recordConfiguration, this.camera).ConfigureAwait(false);
        }

        /// <summary>
        /// Turns the active schedule ids into a comma-separated list of schedule names, skipping
        /// ids with no matching schedule; with ids 2 and 5 naming Weekdays and Nights the result is
        /// "Weekdays, Nights", and with no matches it is the always-on text.
        /// </summary>
        private static string GetActiveSchedules(CameraRecordConfiguration recordConfiguration)
        {
            if (recordConfiguration == null || recordConfiguration.ActiveScheduleIds == null || recordConfiguration.Schedules == null)
            {
                return string.Empty;
            }

            IList<string> activeScheduleNames = new List<string>();

            foreach (var scheduleId in recordConfiguration.ActiveScheduleIds)
            {
                var activeSchedule = recordConfiguration.Schedules.FirstOrDefault(schedule => schedule.Id == scheduleId);
                if (activeSchedule != null)
                {
                    activeScheduleNames.Add(activeSchedule.Name);
                }
            }

            // Aggregate is reached only for a non-empty list, so it cannot throw on an empty
            // sequence.
            return !activeScheduleNames.Any()
                ? Properties.Resources.RecordingSettingsSchedules_AlwaysOn
                : activeScheduleNames.Aggregate((first, second) => first + ", " + second);
        }

        /// <summary>
        /// Maps the other profile's active schedule ids through the dialog's schedule edits, oldest
        /// edit first, replacing each old id that is still present with its new id.
        /// </summary>
        private static IEnumerable<string> ReplaceActiveScheduleIds(IEnumerable<string> activeScheduleIds, IEnumerable<ScheduleEdit> editedSchedules)
        {
            List<string> newIds = new List<string>(activeScheduleIds);
            // The Where filter is evaluated lazily while the loop mutates newIds, so chained edits
            // apply: active ids A, edits A to B then B to C, give C.
            IEnumerable<ScheduleEdit> appliedSchedules = editedSchedules.OrderBy(es => es.EditTimestamp).Where(editedSchedule => newIds.Contains(editedSchedule.OldId));
            foreach (var appliedSchedule in appliedSchedules)
            {
                newIds.Remove(appliedSchedule.OldId);
                // A replaced id moves to the end of the list, so the order of ids can change.
                newIds.Add(appliedSchedule.NewId);
            }

            return newIds;
        }

        /// <summary>
        /// Builds the edited profile, always as enabled, and, when the dialog changed shared
        /// schedules, the other profile with its own enabled flag, type and stream profile but the
        /// new schedule list and remapped ids.
        /// </summary>
        private List<CameraRecordConfiguration> BuildConfigurations(IProfileDialogViewModel profileDialogViewModel, CameraRecordConfiguration indirectlyAffectedConfiguration, CameraRecordConfiguration recordConfiguration)
        {
            // both profiles share same conditions, so can use either
            var conditionDescriptions = recordConfiguration.ConditionDescriptions;
            // If scheduling is unchecked then we shouldn't modify schedules at all
            var activeScheduleIds = profileDialogViewModel.IsSchedulesChecked ? profileDialogViewModel.ActiveScheduleIds.ToList() : new List<string>();
            // Both returned configurations get the same schedule list from the dialog, since
            // schedules are shared between the profiles.
            var schedules = profileDialogViewModel.Schedules.ToList();
            var conditionDescriptionsList = conditionDescriptions == null ? null : conditionDescriptions.ToList();
            List<CameraRecordConfiguration> recordConfigurations = new List<CameraRecordConfiguration>
            {
                this.CreateRecordConfiguration(
                true,
                profileDialogViewModel.RecordingType,
                profileDialogViewModel.StreamProfile,
                schedules,
                activeScheduleIds,
                this.motionDetectionWindow,
                conditionDescriptionsList,
                recordConfiguration.EnabledActionRuleNames)
            };
            // The second configuration is added only when schedules were edited and a second
            // profile exists; otherwise the device update touches the edited profile alone.
            if (profileDialogViewModel.IsSchedulesUpdated && indirectlyAffectedConfiguration != null)
            {
                // Different scheduling ids need to be applied to profiles,
                // because of editing schedules which is common for both profiles
                var updatedIds = ReplaceActiveScheduleIds(indirectlyAffectedConfiguration.ActiveScheduleIds, profileDialogViewModel.EditedSchedules);
                // Both configurations take condition descriptions and enabled action rule names
                // from the edited profile, plus the shared detection window field.
                recordConfigurations.Add(this.CreateRecordConfiguration(
                    indirectlyAffectedConfiguration.IsEnabled,
                    indirectlyAffectedConfiguration.RecordingType,
                    indirectlyAffectedConfiguration.StreamProfile,
                    schedules,
                    updatedIds.ToList(),
                    this.motionDetectionWindow,
                    conditionDescriptionsList,
                    recordConfiguration.EnabledActionRuleNames));
            }

            return recordConfigurations;
        }

        /// <summary>
        /// Prepares the device for the recording type chosen in the dialog, comparing it with the
        /// type the dialog was opened with.
        /// </summary>
        private async Task ChangeRecordingTypeAsync(IProfileDialogViewModel profileDialogViewModel, RecordingType oldRecordingType)
        {
            if (profileDialogViewModel.RecordingType == RecordingType.Vmd3)
            {
                // Choosing Vmd3 installs and starts the enhanced motion application with the
                // currently known detection window.
                await this.cameraConfigurationService.InstallAndStartEnhancedVideoMotionAsync(this.camera, this.motionDetectionWindow).ConfigureAwait(false);
            }
            else if (oldRecordingType == RecordingType.Vmd3)
            {
                // Leaving Vmd3 stops the enhanced motion application before a plain motion window
                // is fetched, if video motion is selected.
                await this.cameraConfigurationService.StopEnhancedVideoMotionAsync(this.camera).ConfigureAwait(false);
                await this.GetMotionDetectionWindowAsync(profileDialogViewModel).ConfigureAwait(false);
            }
            else
            {
                // Sets motion window if needed.
                await this.GetMotionDetectionWindowAsync(profileDialogViewModel).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Central factory for every configuration sent by this class; the storage disk id always
        /// comes from the currently selected storage.
        /// </summary>
        private CameraRecordConfiguration CreateRecordConfiguration(
            bool active,
            RecordingType type,
            StreamProfile streamProfile,
            IList<WeeklySchedule> schedules,
            IList<string> activeScheduleIds,
            MotionDetectionWindow detectionWindow,
            IEnumerable<EventDescription> conditionDescriptions,
            IEnumerable<string> enabledActionRuleNames)
        {
            int preBufferSeconds = 0, postBufferSeconds = 0;
            // Only motion or custom types get the configured pre- and post-buffers; continuous
            // recordings get 0 and 0.
            if (type.IsMotionOrCustomType())
            {
                preBufferSeconds = this.defaultMotionBuffersSetting.Value.PreBuffer;
                postBufferSeconds = this.defaultMotionBuffersSetting.Value.PostBuffer;
            }

            // The disk id is null when no storage is selected, through the null-conditional
            // access.
            var recordConfiguration = new CameraRecordConfiguration(
                type,
                streamProfile,
                this.selectedStorage?.DiskId,
                active,
                schedules,
                detectionWindow,
                activeScheduleIds,
                preBufferSeconds,
                postBufferSeconds,
                conditionDescriptions,
                enabledActionRuleNames);

            return recordConfiguration;
        }

        /// <summary>
        /// Refreshes the shared detection window from the device only when the dialog has video
        /// motion selected; otherwise the field is left as it was.
        /// </summary>
        private async Task GetMotionDetectionWindowAsync(IProfileDialogViewModel profileDialogViewModel)
        {
            if (profileDialogViewModel.MotionSelectionControlViewModel.IsVideoMotionSelected)
            {
                this.motionDetectionWindow = await this.cameraConfigurationService.GetOrAddMotionDetectionWindowAsync(this.camera).ConfigureAwait(false);
            }
        }

        private RecordingType GetMotionRecordingType()
        {
            if (this.motionRecordConfiguration == null)
            {
                return RecordingType.VideoMotion;
            }

            return this.motionRecordConfiguration.RecordingType;
        }

        /// <summary>
        /// Shows the profile dialog for one profile, then applies or disables it; the other profile
        /// is passed along so that shared schedule edits can reach it.
        /// </summary>
        private void OpenProfileDialog(RecordingType recordingType)
        {
            Log.Info("ControlEvent - Show profile dialog, {0}", recordingType.ToString());
            bool isActive;
            // Set only for continuous, so after the dialog it selects which ticked flag receives
            // the dialog's enabled state.
            var isAffectedByEditedSchedule = false; // We care only about scheduled related profiles
            CameraRecordConfiguration recordConfiguration;
            CameraRecordConfiguration indirectlyAffectedConfiguration; // This allows us to change active schedule ids also in second profile
            if (recordingType == RecordingType.Continuous)
            {
                recordConfiguration = this.continuousRecordConfiguration;
                indirectlyAffectedConfiguration = this.motionRecordConfiguration;
                isActive = this.IsContinuousActive;
                isAffectedByEditedSchedule = true; // This is the time we need to know about designated recording profile
            }
            else
            {
                recordConfiguration = this.motionRecordConfiguration;
                indirectlyAffectedConfiguration = this.continuousRecordConfiguration;
                isActive = this.IsMotionActive;
            }

            // Gets a list of other profiles active schedule ids for updating contenxt of Schedules combobox
            var scheduleIds = Enumerable.Empty<string>();
            if (indirectlyAffectedConfiguration != null)
            {
                scheduleIds = indirectlyAffectedConfiguration.ActiveScheduleIds;
            }

            var profileDialogViewModel = this.profileDialogViewModelProvider(new ProfileDialogParameters(this.camera, this.hasPirSupport, this.resolutions, recordConfiguration.ActiveScheduleIds, recordConfiguration.Schedules, recordingType, recordConfiguration.StreamProfile, this.streamProfiles, scheduleIds, isActive, this.hasApplicationSupport, this.hasVmd3Support, this.isMultiViewDevice, this.isMultiPortDevice));
            // The dialog result is a nullable bool, so a dialog closed without a result is treated
            // like a cancel.
            var dialogResult = this.viewService.ShowDialog<ProfileDialog>(this, profileDialogViewModel);

            if (dialogResult == true)
            {
                if (isAffectedByEditedSchedule)
                {
                    this.IsContinuousTicked = profileDialogViewModel.IsEnabled;
                }
                else
                {
                    this.IsMotionTicked = profileDialogViewModel.IsEnabled;
                }

                if (profileDialogViewModel.IsEnabled)
                {
                    this.concurrentRecordingsWarnAction(this.camera);
                    // Started without awaiting; any fault is handed to FailOnFaulted.
                    this.SetRecordConfigurationsAsync(recordingType, profileDialogViewModel, indirectlyAffectedConfiguration, recordConfiguration).FailOnFaulted();
                }
                else
                {
                    // Disabling writes back only the edited profile, leaving the other one
                    // untouched.
                    this.DisableRecordConfigurationsAsync(recordConfiguration).FailOnFaulted();
                }
            }
        }

        /// <summary>
        /// Applies a confirmed dialog in a fixed order: prepare the recording type and detection
        /// window, optionally build stream profile changes, then send all configurations in one
        /// call.
        /// </summary>
        private async Task SetRecordConfigurationsAsync(RecordingType recordingType, IProfileDialogViewModel profileDialogViewModel, CameraRecordConfiguration indirectlyAffectedConfiguration, CameraRecordConfiguration recordConfiguration)
        {
            try
            {
                // Device errors here are logged and the remaining steps still run; this call has
                // to finish first because it can replace the detection window the configurations
                // are built from.
                await this.ChangeRecordingTypeAsync(profileDialogViewModel, recordingType).ConfigureAwait(false);                
            }
            catch (VapixException e)
            {
                Log.Error(BuildErrorMessage(this.camera.SerialNumber, e.Message));
            }

            // Stays null when the video settings dialog was not opened or building the parameters
            // failed, so the service gets no stream profile update.
            UpdateStreamProfileParameters streamProfileParameters = null;

            // if there is no video settings dialog opened then no need to update stream profile
            if (WasVideoSettingsDialogOpened(profileDialogViewModel))
            {
                try
                {
                    streamProfileParameters = await this.BuildStreamProfileParametersAsync(profileDialogViewModel).ConfigureAwait(false);
                }
                catch (VapixException e)
                {
                    Log.Error(BuildErrorMessage(this.camera.SerialNumber, e.Message));
                }
            }
            
            var recordConfigurations = this.BuildConfigurations(profileDialogViewModel, indirectlyAffectedConfiguration, recordConfiguration);

            Log.Info("Sets recording configurations on camera {0}:{1}", this.camera.Address, this.camera.Port);
            // Sends the edited profile, and the other one when schedules changed, together with
            // the optional stream profile parameters.
            await this.cameraConfigurationService.SetCameraRecordConfigurationsAsync(recordConfigurations, this.camera, streamProfileParameters).ConfigureAwait(false);
        }

        /// <summary>
        /// Formats log text with the invariant culture so the message does not vary with the user's
        /// locale.
        /// </summary>
        private static string BuildErrorMessage(string cameraSerial, string exceptionMessage)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
              "Unable to set camera record configuration on device {0}. Reason: {1}",
              cameraSerial,
              exceptionMessage);
        }

        /// <summary>
        /// A null video settings view model is taken as a sign that the user never opened that
        /// dialog, so there are no stream changes to apply.
        /// </summary>
        private static bool WasVideoSettingsDialogOpened(IProfileDialogViewModel profileDialogViewModel)
        {
            return profileDialogViewModel.ProfileSelectionControlViewModel.VideoSettingsDialogViewModel != null;
        }

        private async Task<UpdateStreamProfileParameters> BuildStreamProfileParametersAsync(IProfileDialogViewModel profileDialog)
        {
            var videoSettings = profileDialog.ProfileSelectionControlViewModel.VideoSettingsDialogViewModel;
            var vapixCamera = this.camera.ToVapixCamera(this.isMultiPortDevice, this.isMultiViewDevice);


            // The stream profiles are passed as an array of the new high profile followed by the
            // new low profile.
            var updateStreamProfileParameters = new UpdateStreamProfileParameters
            {
                Camera = this.camera,
                IsMultistreamingEnabled = videoSettings.IsMultistreamingEnabled,
                IsSwitchingLowActionRuleOnOrOff = await this.GetLowActionRuleSwitchValueAsync(videoSettings, vapixCamera).ConfigureAwait(false),
                StreamProfiles = new[]
                {
                    videoSettings.GetNewHighStreamProfile(),
                    videoSettings.GetNewLowStreamProfile()
                },
                VapixCamera = vapixCamera
            };

            return updateStreamProfileParameters;
        }

        /// <summary>
        /// Indicates if we have to switch current low profile action rule on or off.
        /// </summary>
        private async Task<bool> GetLowActionRuleSwitchValueAsync(IVideoSettingsDialogViewModel videoSettingsDialog, VapixCamera vapixCamera)
        {
            bool isMultistreamingCheckboxClickable = videoSettingsDialog.IsMultistreamingSupported;
            bool isMultistreamingEnabled = videoSettingsDialog.IsMultistreamingEnabled;

            bool isLowActionRulePresent = await this.actionRuleService.IsLowActionRulePresentAsync(vapixCamera, CancellationToken.None).ConfigureAwait(false);

            // The low-profile rule is toggled only when multistreaming can be changed and the
            // wanted state differs from the device: supported, enabled and no rule present gives
            // true; enabled with the rule already present gives false.
            bool switchLowActionRuleOnOrOff = isMultistreamingCheckboxClickable && (isMultistreamingEnabled != isLowActionRulePresent);

            return switchLowActionRuleOnOrOff;
        }

        /// <summary>
        /// Sends the given profile back with its enabled flag cleared and its other settings as
        /// loaded, with no stream profile parameters.
        /// </summary>
        private async Task DisableRecordConfigurationsAsync(CameraRecordConfiguration recordConfiguration)
        {
            var recordConfigurations = new List<CameraRecordConfiguration>
            {
                this.CreateRecordConfiguration(
                    false,
                    recordConfiguration.RecordingType,
                    recordConfiguration.StreamProfile,
                    recordConfiguration.Schedules,
                    recordConfiguration.ActiveScheduleIds,
                    this.motionDetectionWindow,
                    recordConfiguration.ConditionDescriptions,
                    recordConfiguration.EnabledActionRuleNames)
            };
            Log.Info("Sets recording configurations on camera {0}:{1}", this.camera.Address, this.camera.Port);
            // Passing null stream parameters means the device's stream profiles are not changed on
            // disable.
            await this.cameraConfigurationService.SetCameraRecordConfigurationsAsync(recordConfigurations, this.camera, null).ConfigureAwait(false);
        }
    }
}

/*
 * Backs the dialog for editing a recording profile. The dialog is either continuous or
 * motion/custom, and which one is fixed at construction from the recording type. The constructor
 * splits the incoming parameters among three child view models, for schedules, stream profile
 * selection and motion selection, each built by an injected factory delegate. Most public
 * properties read straight through to those children on every access, so callers always get the
 * children's current state rather than a snapshot. OnOk keeps the dialog open when schedules are
 * checked on an enabled profile but none of them is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using Common.Help;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Profiles.MotionSelection;
using CameraCompanion.Recordings.Profiles.Settings;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Profiles.Private
{
    internal class ProfileDialogViewModel: HelpEnabledDialogViewModelBase, IProfileDialogViewModel
    {
        private readonly IViewService viewService;
        /// <summary>
        /// Set once in the constructor. It picks the title, checkbox text, motion selector
        /// visibility and where RecordingType comes from.
        /// </summary>
        private readonly bool isMotionProfileSetting;

        /// <summary>
        /// The help topic passed to the base and isMotionProfileSetting come from the same
        /// IsMotionOrCustomType test, so help and title cannot disagree.
        /// </summary>
        public ProfileDialogViewModel(ProfileDialogParameters parameters, IViewService viewService, IHelpService helpService, 
            Func<ScheduleControlParameters,IScheduleControlViewModel> scheduleControlViewModelProvider,
            Func<ProfileSelectionControlParameters,IProfileSelectionControlViewModel> selectProvider,
            Func<MotionSelectionControlViewModelParameters, IMotionSelectionControlViewModel> provider) 
            : base(parameters.RecordingType.IsMotionOrCustomType() ? HelpId.MotionProfileSetting : HelpId.ContinuousProfileSetting, helpService)
        {
            Parameter.RequiresNotNull(parameters);
            
            this.viewService = viewService;
            IsEnabled = parameters.IsEnabled;
            isMotionProfileSetting = parameters.RecordingType.IsMotionOrCustomType();

            // The camera and the multiple port and view flags go to both the schedule and the
            // profile selection children, so both see the same device.
            ScheduleControlViewModel = scheduleControlViewModelProvider(new ScheduleControlParameters(parameters.Schedules, parameters.ActiveScheduleIds, parameters.Camera, parameters.AdditionalActiveScheduleIds, parameters.IsMultiplePortDevice, parameters.IsMultipleViewDevice));
            ProfileSelectionControlViewModel = selectProvider(new ProfileSelectionControlParameters(parameters.Camera, parameters.Resolutions, parameters.SelectedStreamProfile, parameters.AvailableProfiles, parameters.IsMultiplePortDevice, parameters.IsMultipleViewDevice));
            MotionSelectionControlViewModel = provider(new MotionSelectionControlViewModelParameters(parameters.Camera,
                parameters.HasApplicationSupport, parameters.HasVmd3Support, parameters.HasPirSupport, parameters.RecordingType));
        }

        public string Title => !isMotionProfileSetting ? Resources.ContinuousProfileDialog_Title : Resources.MotionProfileDialog_Title;
        
        public IProfileSelectionControlViewModel ProfileSelectionControlViewModel { get; private set; }
        
        public IMotionSelectionControlViewModel MotionSelectionControlViewModel { get; private set; }

        /// <summary>
        /// Read through the selection child each time, so it reflects the latest profile choice.
        /// </summary>
        public StreamProfile StreamProfile => ProfileSelectionControlViewModel.SelectedStreamProfile.Profile;

        public string CheckBoxMessage => !isMotionProfileSetting
            ? Resources.ContinuousProfileDialog_CheckBoxMessage
            : Resources.MotionProfileDialog_CheckBoxMessage;
        
        public bool IsEnabled
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public IScheduleControlViewModel ScheduleControlViewModel
        {
            get { return Get<IScheduleControlViewModel>(); }
            private set { Set(value); }
        }

        public bool IsSchedulesChecked => ScheduleControlViewModel.IsSchedulesChecked;

        public IEnumerable<ScheduleEdit> EditedSchedules => ScheduleControlViewModel.ScheduleEdits;

        public IVideoSettingsDialogViewModel VideoSettingsDialogViewModel => ProfileSelectionControlViewModel.VideoSettingsDialogViewModel;

        /// <summary>
        /// These queries are deferred, so each enumeration re-reads the schedule child's current
        /// list.
        /// </summary>
        public IEnumerable<WeeklySchedule> Schedules => ScheduleControlViewModel.Schedules.Select(scheduleViewModel => scheduleViewModel.Schedule);

        /// <summary>
        /// Only schedules flagged active are yielded, as their ids.
        /// </summary>
        public IEnumerable<string> ActiveScheduleIds => ScheduleControlViewModel.Schedules.Where(scheduleViewModel => scheduleViewModel.IsActive).Select(scheduleViewModel => scheduleViewModel.Id);

        public bool IsSchedulesUpdated => ScheduleControlViewModel.IsSchedulesUpdated;

        /// <summary>
        /// A continuous dialog always reports Continuous and never asks the motion selector. A
        /// motion dialog takes whatever type the selector currently holds.
        /// </summary>
        public RecordingType RecordingType => !isMotionProfileSetting ? RecordingType.Continuous : MotionSelectionControlViewModel.GetSelectedRecordingType();
        public Visibility MotionSelectionVisibility => !isMotionProfileSetting ? Visibility.Collapsed : Visibility.Visible;

        protected override bool OnOk()
        {
            // For example, with schedules checked, three schedules of which none is active, and
            // the profile enabled, the warning is shown and false is returned. If the profile is
            // disabled, or any schedule is active, it returns true.
            if (ScheduleControlViewModel.IsSchedulesChecked && ScheduleControlViewModel.Schedules.Any(schedule => schedule.IsActive) == false && IsEnabled)
            {
                viewService.ShowMessageBox(this, Resources.Schedule_SelectScheduleWarning, Title, MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
    }
}

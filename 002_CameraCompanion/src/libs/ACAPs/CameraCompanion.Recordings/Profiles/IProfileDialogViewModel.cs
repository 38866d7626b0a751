/*
 * Backing state of a recording profile dialog. It covers schedule selection and edits, the chosen
 * stream profile and recording type, an enabled flag, a title, and a checkbox message. It also
 * holds child view models for video settings, motion selection, schedules and profile selection.
 * Only IsEnabled is settable; every other member is read-only to callers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using Telvonex.UI.Mvvm;

using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Profiles.MotionSelection;
using CameraCompanion.Recordings.Profiles.Private;
using CameraCompanion.Recordings.Profiles.Settings;
using CameraCompanion.Recordings.Schedules;

namespace CameraCompanion.Recordings.Profiles;

internal interface IProfileDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
{
    bool IsSchedulesChecked { get; }
    IEnumerable<WeeklySchedule> Schedules { get; }
    IEnumerable<string> ActiveScheduleIds { get; }
    StreamProfile StreamProfile { get; }
    RecordingType RecordingType { get; }
    bool IsSchedulesUpdated { get; }
    bool IsEnabled { get; set; }
    IEnumerable<ScheduleEdit> EditedSchedules { get; }
    IVideoSettingsDialogViewModel VideoSettingsDialogViewModel { get; }
    string Title { get; }
    IMotionSelectionControlViewModel MotionSelectionControlViewModel { get; }
    string CheckBoxMessage { get; }
    IScheduleControlViewModel ScheduleControlViewModel { get; }
    /// <summary>
    /// Visibility of the whole motion selection control, separate from the per-option visibilities
    /// inside MotionSelectionControlViewModel.
    /// </summary>
    Visibility MotionSelectionVisibility { get; }
    IProfileSelectionControlViewModel ProfileSelectionControlViewModel { get; }
}

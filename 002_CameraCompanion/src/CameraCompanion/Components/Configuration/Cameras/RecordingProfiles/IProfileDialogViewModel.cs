using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.UI.Mvvm;
using Services.Components.RecordConfiguration;
using Services.Components.RecordSchedule;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    /// <summary>
    /// The model for the profile changing dialog.
    /// </summary>
    public interface IProfileDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets whether the schedules checkbox is ticked or not.
        /// </summary>
        bool IsSchedulesChecked { get; }

        /// <summary>
        /// Gets an enumeration of the schedules.
        /// </summary>
        IEnumerable<WeeklySchedule> Schedules { get; }

        /// <summary>
        /// Gets an enumeration of the selected schedule ids.
        /// </summary>
        IEnumerable<string> ActiveScheduleIds { get; }

        /// <summary>
        /// Gets the selected stream profile.
        /// </summary>
        StreamProfile StreamProfile { get; }

        /// <summary>
        /// Gets or sets the selected recording type.
        /// </summary>
        RecordingType RecordingType { get; set; }

        /// <summary>
        /// Gets or sets whether PIR motion is selected or not.
        /// </summary>
        bool IsPirMotionSelected { get; set; }

        /// <summary>
        /// Gets or sets whether video motion is selected or not.
        /// </summary>
        bool IsVideoMotionSelected { get; set; }

        /// <summary>
        /// Gets whether schedules should have an effect in the current view model.
        /// </summary>
        bool IsSchedulesUpdated { get; }

        /// <summary>
        /// Gets or sets whether the profile is enabled or not.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the newly created schedules.
        /// </summary>
        IEnumerable<ScheduleEdit> EditedSchedules { get; }

        /// <summary>
        /// Gets the view model for the profile selection control.
        /// </summary>
        IProfileSelectionControlViewModel ProfileSelectionControlViewModel { get; }
    }
}

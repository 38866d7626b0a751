using System.Collections.ObjectModel;
using System.ComponentModel;
using Telvonex.UI.Mvvm;
using Services.Components.RecordSchedule;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    /// <summary>
    /// The model for the dialog for a new or edited schedule.
    /// </summary>
    public interface IAddEditScheduleDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a selectable collection for the individual weekdays.
        /// </summary>
        ObservableCollection<WeekdayViewModel> Weekdays { get; }

        /// <summary>
        /// Gets the title of the dialog.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets or sets the name of the new schedule.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the string representing the user's selected start time.
        /// </summary>
        string StartTimeString { get; set; }

        /// <summary>
        /// Gets or sets the string representing the user's selected end time.
        /// </summary>
        string EndTimeString { get; set; }

        /// <summary>
        /// Gets or sets the user's selected start time.
        /// </summary>
        double StartTimeSliderValue { get; set; }

        /// <summary>
        /// Gets or sets the user's selected end time.
        /// </summary>
        double EndTimeSliderValue { get; set; }

        /// <summary>
        /// Gets a model for the new schedule.
        /// </summary>
        WeeklySchedule NewSchedule { get; }

        /// <summary>
        /// Gets or sets whether entire day is checked.
        /// </summary>
        bool IsEntireDayChecked { get; set; }

        /// <summary>
        /// Gets or sets whether specify time is checked.
        /// </summary>
        bool IsSpecifyTimeChecked { get; set; }
    }
}

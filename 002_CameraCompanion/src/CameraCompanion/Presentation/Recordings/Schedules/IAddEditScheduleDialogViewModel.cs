/*
 * Add/edit schedule dialog contract: a name, a weekday list, start and end times held both as
 * strings and as slider values, an entire-day versus specify-time choice, and the resulting
 * WeeklySchedule.
 */
namespace CameraCompanion.Recordings.Schedules
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Recordings.Schedules.Private;
    using System.Collections.ObjectModel;

    internal interface IAddEditScheduleDialogViewModel : IExtendedDialogViewModelBase
    {
        ObservableCollection<WeekdayViewModel> Weekdays { get; }

        string Title { get; }

        string Name { get; set; }

        string StartTimeString { get; set; }

        string EndTimeString { get; set; }

        double StartTimeSliderValue { get; set; }

        double EndTimeSliderValue { get; set; }

        WeeklySchedule NewSchedule { get; }

        bool IsEntireDayChecked { get; set; }

        bool IsSpecifyTimeChecked { get; set; }
    }
}

/*
 * Schedule panel contract: commands to add, delete and edit schedules, an always-on versus
 * schedules choice, the selectable schedule list with its current selection, a ScheduleEdits list,
 * and a flag that reports whether the schedules were updated.
 */
namespace CameraCompanion.Recordings.Schedules
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Recordings.Schedules.Private;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    internal interface IScheduleControlViewModel : IViewModelBase
    {
        ICommand AddNewScheduleCommand { get; }

        ICommand DeleteScheduleCommand { get; }

        ICommand EditScheduleCommand { get; }

        bool IsAlwaysOnChecked { get; set; }

        bool IsSchedulesChecked { get; set; }

        bool IsSchedulesUpdated { get; }

        ObservableCollection<SelectableScheduleViewModel> Schedules { get; }

        IList<ScheduleEdit> ScheduleEdits { get; }

        SelectableScheduleViewModel SelectedSchedule { get; set; }
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    /// <summary>
    /// The model for the schedule control.
    /// </summary>
    public interface IScheduleControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a command to create a new schedule.
        /// </summary>
        ICommand AddNewScheduleCommand { get; }

        /// <summary>
        /// Gets the command to delete a schedule.
        /// </summary>
        ICommand DeleteScheduleCommand { get; }

        /// <summary>
        /// Gets a command to edit a schedule.
        /// </summary>
        ICommand EditScheduleCommand { get; }

        /// <summary>
        /// Gets or sets whether the alwaysOn checkbox is ticked or not.
        /// </summary>
        bool IsAlwaysOnChecked { get; set; }

        /// <summary>
        /// Gets or sets whether the schedules checkbox is ticked or not.
        /// </summary>
        bool IsSchedulesChecked { get; set; }

        /// <summary>
        /// Gets whether schedules should have an effect in the current view model.
        /// </summary>
        bool IsSchedulesUpdated { get; }

        /// <summary>
        /// An observable collection of all the schedules.
        /// </summary>
        ObservableCollection<SelectableScheduleViewModel> Schedules { get; }

        /// <summary>
        /// An enumeration of all the newly made or deleted schedules.
        /// </summary>
        IList<ScheduleEdit> ScheduleEdits { get; }

        /// <summary>
        /// The selected schedule.
        /// </summary>
        SelectableScheduleViewModel SelectedSchedule { get; set; }
    }
}

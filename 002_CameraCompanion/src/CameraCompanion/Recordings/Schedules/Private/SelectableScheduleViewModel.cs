/*
 * Wraps one WeeklySchedule for a list, exposing its Id, Name and the schedule itself read-only,
 * plus a change-notifying IsActive flag.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal class SelectableScheduleViewModel : ViewModelBase
    {
        private readonly WeeklySchedule schedule;

        public SelectableScheduleViewModel(WeeklySchedule schedule)
        {
            schedule.RequiresNotNull(nameof(schedule));
            this.schedule = schedule;
        }

        public string Id
        {
            get
            {
                return this.schedule.Id;
            }
        }

        public WeeklySchedule Schedule
        {
            get
            {
                return this.schedule;
            }
        }

        /// <summary>
        /// IsActive is kept only in this view model, not in the schedule, so
        /// ScheduleControlViewModel re-applies it whenever it rebuilds the list.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set(value);
            }
        }

        public string Name
        {
            get
            {
                return this.schedule.Name;
            }
        }
    }
}

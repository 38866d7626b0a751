namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;

    using Services.Components.RecordSchedule;

    /// <summary>
    /// A view model for a schedule.
    /// </summary>
    public class SelectableScheduleViewModel : ViewModelBase
    {
        /// <summary>
        /// The schedule the view model is for.
        /// </summary>
        private readonly WeeklySchedule schedule;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableScheduleViewModel"/> class.
        /// </summary>
        /// <param name="schedule">
        /// The schedule.
        /// </param>
        public SelectableScheduleViewModel(WeeklySchedule schedule)
        {
            // Id, Name and Schedule read straight through to this schedule, so they never change
            // for an instance.
            Parameter.RequiresNotNull(schedule);
            this.schedule = schedule;
        }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        public string Id => this.schedule.Id;

        /// <summary>
        /// Gets the WeeklySchedule.
        /// </summary>
        public WeeklySchedule Schedule => this.schedule;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        public bool IsActive
        {
            // IsActive is the only mutable state, and it starts false until a caller sets it.
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name => this.schedule.Name;
    }
}

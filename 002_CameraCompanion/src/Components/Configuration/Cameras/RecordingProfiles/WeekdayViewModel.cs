namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    using System;

    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;

    /// <summary>
    /// A view model for a weekday.
    /// </summary>
    public class WeekdayViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WeekdayViewModel"/> class.
        /// </summary>
        /// <param name="day">
        /// The day.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="isSelected">
        /// A value indicating whether the user has selected this day.
        /// </param>
        public WeekdayViewModel(DayOfWeek day, string name, bool isSelected)
        {
            // Only the name is checked. Day is not validated, so any DayOfWeek value, including an
            // out-of-range cast, is accepted.
            Parameter.RequiresNotNull(name);

            // Day and Name are fixed after construction; only IsSelected changes afterwards.
            this.Day = day;
            this.IsSelected = isSelected;
            this.Name = name;
        }

        /// <summary>
        /// Gets the day.
        /// </summary>
        public DayOfWeek Day { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the current day is checked.
        /// </summary>
        public bool IsSelected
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

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }
    }
}

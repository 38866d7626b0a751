/*
 * Holds one selectable weekday: the day and a non-null display name, both fixed at construction,
 * plus a change-notifying IsSelected flag.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal class WeekdayViewModel : ViewModelBase
    {
        public WeekdayViewModel(DayOfWeek day, string name, bool isSelected)
        {
            name.RequiresNotNull(nameof(name));

            this.Day = day;
            // The initial selection goes through the property setter, so it is stored the same way
            // as later changes.
            this.IsSelected = isSelected;
            this.Name = name;
        }

        public DayOfWeek Day { get; private set; }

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

        public string Name { get; private set; }
    }
}

using System;
using System.Threading.Tasks;
using Telvonex.Core.DependencyInjection;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Recordings.ToolBar
{
    /// <summary>
    /// Defines the view model for the date picker control.
    /// </summary>
    /// <seealso cref="Telvonex.UI.Mvvm.IViewModelBase" />
    [SingleInstance]
    public interface IDatePickerControlViewModel : IViewModelBase
    {
        /// <summary>
        /// Occurs when the current date changes.
        /// </summary>
        event EventHandler DateChanged;

        /// <summary>
        /// Gets or sets the current date of the recording.
        /// </summary>
        DateTime CurrentDate { get; set; }

        /// <summary>
        /// Gets the date string in format dddd - MMM dd, yyyy.
        /// </summary>
        string DateString { get; }

        /// <summary>
        /// Gets the relay command to switch to next day.
        /// </summary>
        RelayCommandAsync NextDayCommandAsync { get; }

        /// <summary>
        /// Gets the relay command to switch to previous day.
        /// </summary>
        RelayCommandAsync PreviousDayCommandAsync { get; }

        /// <summary>
        /// Gets the relay command to refresh data for selected day.
        /// </summary>
        RelayCommandAsync RefreshCommandAsync { get; }

        /// <summary>
        /// Gets the tomorrow date.
        /// </summary>
        DateTime TomorrowDate { get; }

        /// <summary>
        /// Gets a value indicating whether next day is selectable.
        /// </summary>
        bool IsNextDaySelectable { get; }

        /// <summary>
        /// Refreshes the current day from the base service.
        /// </summary>
        Task RefreshAsync();
    }
}

using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.UI.Mvvm;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The model for the video overlay dialog.
    /// </summary>
    public interface IVideoOverlayDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets whether to show the overlay text.
        /// </summary>
        bool ShowOverlayText { get; set; }

        /// <summary>
        /// Gets or sets the overlay text.
        /// </summary>
        string OverlayText { get; set; }

        /// <summary>
        /// Gets or sets whether to show the date and time overlay.
        /// </summary>
        bool ShowDateAndTime { get; set; }

        /// <summary>
        /// Gets an enumeration of all the valid time formats.
        /// </summary>
        IEnumerable<OverlayTimeFormat> TimeFormats { get; }

        /// <summary>
        /// Gets an enumeration of all the valid date formats.
        /// </summary>
        IEnumerable<string> DateFormats { get; }

        /// <summary>
        /// Gets or sets the selected time format.
        /// </summary>
        OverlayTimeFormat SelectedTimeFormat { get; set; }

        /// <summary>
        /// Gets or sets the selected date format.
        /// </summary>
        string SelectedDateFormat { get; set; }

        /// <summary>
        /// Gets the selected overlay settings.
        /// </summary>
        OverlaySettings OverlaySettings { get; }
    }
}

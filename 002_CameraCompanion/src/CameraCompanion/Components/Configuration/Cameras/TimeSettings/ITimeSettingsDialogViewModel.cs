using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.TimeSettings
{
    /// <summary>
    /// The model for the dialog where the setting for the time configuration exist.
    /// </summary>
    public interface ITimeSettingsDialogViewModel : IExtendedDialogViewModelBase
    {
        /// <summary>
        /// Gets a command to set the time on the currently selected cameras.
        /// </summary>
        ICommand SetTimeCommand { get; }

        /// <summary>
        /// Gets or sets whether the default NTP server setting is selected or not.
        /// </summary>
        bool IsDefaultNtp { get; set; }

        /// <summary>
        /// Gets or sets whether the custom NTP server setting is selected or not.
        /// </summary>
        bool IsCustomNtp { get; set; }

        /// <summary>
        /// Gets or sets whether all or most of the selected cameras use the same custom NTP server.
        /// </summary>
        bool IsAllSameCustomNtp { get; set; }

        /// <summary>
        /// Gets or sets the custom NTP server address.
        /// </summary>
        string CustomNtpAddress { get; set; }

        /// <summary>
        /// Gets the visibility of the warning.
        /// </summary>
        Visibility WarningVisibility { get; }
    }
}

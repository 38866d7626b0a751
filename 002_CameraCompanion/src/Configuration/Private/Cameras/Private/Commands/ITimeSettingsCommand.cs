using System.Windows.Input;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands
{
    /// <summary>
    /// Shows the time settings dialog and sets the NTP server chosen there on all the site's cameras.
    /// </summary>
    internal interface ITimeSettingsCommand : ICommand
    {
    }
}

using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Recordings
{
    /// <summary>
    /// Defines interface for the GoToTimeDialogViewModel class.
    /// </summary>
    public interface IGoToTimeDialogViewModel : IExtendedDialogViewModelBase
    {
        /// <summary>
        /// Gets or sets the time user entered in the edit line control.
        /// </summary>
        string TimeText { get; set; }
    }
}

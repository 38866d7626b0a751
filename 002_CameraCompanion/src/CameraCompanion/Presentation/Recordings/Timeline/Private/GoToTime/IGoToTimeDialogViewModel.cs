/*
 * Go-to-time dialog contract that holds the time as editable text.
 */
namespace CameraCompanion.Recordings.Timeline.Private.GoToTime
{
    using Telvonex.UI.Mvvm;

    internal interface IGoToTimeDialogViewModel : IExtendedDialogViewModelBase
    {
        string TimeText { get; set; }
    }
}

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback
{
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Components.Feedback.Private;

    /// <summary>
    /// The feedback dialog: the kind of feedback chosen and its message.
    /// </summary>
    interface IFeedbackDialogViewModel : IExtendedDialogViewModelBase
    {
        FeedbackItem CurrentItem { get; }

        string Message { get; }
    }
}

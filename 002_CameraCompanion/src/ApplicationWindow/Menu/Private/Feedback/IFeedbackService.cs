namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback
{
    using System.Threading.Tasks;
    using Telvonex.UI.Mvvm;

    /// <summary>
    /// Asks the user for feedback on the program and sends it.
    /// </summary>
    interface IFeedbackService
    {
        /// <summary>
        /// Shows the feedback dialog and, when it is confirmed, sends the feedback and tells the user how it went.
        /// </summary>
        Task ShowFeedbackDialogAsync(IViewModelBase owner);

        /// <summary>
        /// Gets whether the program is a release build (feedback is asked for in the other builds only).
        /// </summary>
        bool IsReleaseBuild();
    }
}

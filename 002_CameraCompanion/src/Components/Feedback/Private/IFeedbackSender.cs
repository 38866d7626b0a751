using System.Threading.Tasks;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback;

namespace CameraCompanion.Components.Feedback.Private
{
    /// <summary>
    /// Sends the user's feedback to the maker.
    /// </summary>
    internal interface IFeedbackSender
    {
        /// <summary>
        /// Sends the feedback; fails with a <see cref="FeedbackException"/> when it cannot be sent.
        /// </summary>
        Task SendFeedbackAsync(FeedbackCategory category, string message);
    }
}

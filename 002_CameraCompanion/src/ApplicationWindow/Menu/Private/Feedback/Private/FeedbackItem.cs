/*
 * Immutable feedback choice pairing a category with a title and an input description. The
 * constructor rejects null or whitespace text, and the private setters keep the values fixed once
 * it is built.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    using Telvonex.Core.Contracts;

    sealed class FeedbackItem
    {
        public FeedbackItem(FeedbackCategory category, string content, string inputInformation)
        {
            Parameter.RequiresNotNullOrWhiteSpace(content);
            Parameter.RequiresNotNullOrWhiteSpace(inputInformation);

            Category = category;
            Content = content;
            InputInformation = inputInformation;
        }

        public FeedbackCategory Category { get; private set; }

        public string Content { get; private set; }

        public string InputInformation { get; private set; }
    }
}

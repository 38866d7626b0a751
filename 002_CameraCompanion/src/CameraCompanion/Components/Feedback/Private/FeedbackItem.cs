/*
 * Immutable pairing of a feedback category with its Content and InputInformation strings. Both
 * strings must be non-null and not whitespace; the category is stored without any check.
 */
using Telvonex.Core.Contracts;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback;

namespace CameraCompanion.Components.Feedback.Private
{
    internal class FeedbackItem
    {
        public FeedbackItem(FeedbackCategory category, string content, string inputInformation)
        {
            Parameter.RequiresNotNullOrWhiteSpace(content, "content");
            Parameter.RequiresNotNullOrWhiteSpace(inputInformation, "inputInformation");

            Category = category;
            Content = content;
            InputInformation = inputInformation;
        }

        public FeedbackCategory Category { get; private set; }

        public string Content { get; private set; }

        public string InputInformation { get; private set; }
    }
}

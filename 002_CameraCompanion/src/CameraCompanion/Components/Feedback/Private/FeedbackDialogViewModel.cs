/*
 * View model for the feedback dialog: it offers an information category and an error category,
 * holds the chosen category and the message text, and validates both. Properties are stored
 * through the base class Get/Set. Every message change raises notification for all properties, so
 * derived values and validation refresh.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Common.Help;
using CameraCompanion.Controls;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Feedback.Private
{
    internal class FeedbackDialogViewModel : HelpEnabledDialogViewModelBase, IFeedbackDialogViewModel
    {
        public FeedbackDialogViewModel(IHelpService helpService) : base(HelpId.Troubleshooting, helpService)
        {
            FeedbackItems = new List<FeedbackItem>
            {
                new FeedbackItem(FeedbackCategory.Information, Resources.FeedbackItem_InfoTitle, Resources.FeedbackItem_InfoDescription),
                new FeedbackItem(FeedbackCategory.Error, Resources.FeedbackItem_ErrorTitle, Resources.FeedbackItem_ErrorDescription)
            };

            // The message rule is registered together with a check that a category has been
            // chosen; the category rule only rejects null.
            RegisterValidators(() => Message, () => CurrentItem != null, new FeedbackValidator());
            RegisterValidators(() => CurrentItem, new FeedbackCategoryValidator());
        }

        public IEnumerable<FeedbackItem> FeedbackItems
        {
            get { return Get<IEnumerable<FeedbackItem>>(); }
            private set { Set(value); }
        }

        public FeedbackItem CurrentItem
        {
            get { return Get<FeedbackItem>(); }
            set
            {
                Set(value);

                // Full notification is raised here only when the form is back to empty, with no
                // message and no category.
                if (string.IsNullOrWhiteSpace(Message) && CurrentItem == null)
                {
                    NotifyAllPropertiesChanged();
                }
            }
        }

        public bool IsMessageEmpty
        {
            // Computed from Message with no backing store, so the UI learns of changes only
            // through the all-properties notification in Message's setter.
            get { return string.IsNullOrWhiteSpace(Message); }
        }

        public string Message
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }
    }
}

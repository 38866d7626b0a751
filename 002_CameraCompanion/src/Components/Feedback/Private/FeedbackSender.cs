/*
 * Wraps a message with the product's name and version and the category's enum name, then sends it
 * through the feedback client. A successful send is logged. A web failure is logged as a warning
 * and rethrown as a FeedbackException that carries the web error as its inner exception, so
 * callers handle one exception type.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Web;
using Telvonex.Web.Feedback;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback;

namespace CameraCompanion.Components.Feedback.Private
{
    /// <inheritdoc cref="IFeedbackSender" />
    /// <remarks>The feedback goes to the maker's web services, with the program's name and version.</remarks>
    internal class FeedbackSender : IFeedbackSender
    {
        private readonly IFeedbackClient feedbackClient;
        private readonly global::Common.Settings.IProductNameSetting productName;
        private readonly global::Common.Settings.IProductVersion productVersion;

        public FeedbackSender(
            IFeedbackClient feedbackClient,
            global::Common.Settings.IProductNameSetting productName,
            global::Common.Settings.IProductVersion productVersion)
        {
            this.feedbackClient = feedbackClient;
            this.productName = productName;
            this.productVersion = productVersion;
        }

        public async Task SendFeedbackAsync(FeedbackCategory category, string message)
        {
            var feedback = new FeedbackReport
            {
                Product = this.productName.Value,
                ProductVersion = this.productVersion.Value,
                Category = category.ToString(),
                Message = message
            };

            try
            {
                // Nothing can cancel the send once it starts. Exceptions other than
                // TelvonexWebException reach the caller unchanged.
                await this.feedbackClient.SendFeedbackAsync(feedback, CancellationToken.None);
                Log.Info("Feedback sent: {0}", category);
            }
            catch (TelvonexWebException e)
            {
                Log.Warn("Feedback could not be sent: {0}", e);
                throw new FeedbackException("The feedback could not be sent.", e);
            }
        }
    }
}

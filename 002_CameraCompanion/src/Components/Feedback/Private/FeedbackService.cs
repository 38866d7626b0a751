/*
 * Collects user feedback in a modal dialog and sends it, with a progress dialog while sending and
 * a message box for the outcome. Each call builds its dialog from a fresh view model obtained from
 * the provider delegate. Only after the dialog returns true are the selected category and message
 * sent. A FeedbackException from the send or progress step is reported as an error message box.
 * Release builds are recognised by whether the product version string parses as a Version.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.UI.Mvvm;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback;
using CameraCompanion.Components.Progress;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Feedback.Private
{
    /// <inheritdoc cref="IFeedbackService" />
    internal class FeedbackService : IFeedbackService
    {
        private readonly IFeedbackSender feedbackSender;
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        /// <summary>
        /// Invoked once per ShowFeedbackDialogAsync call, so each dialog gets its own view model.
        /// </summary>
        private readonly Func<IFeedbackDialogViewModel> feedbackDialogViewModelProvider;
        private readonly global::Common.Settings.IProductVersion productVersion;

        public FeedbackService(
            IFeedbackSender feedbackSender,
            IViewService viewService,
            IProgressService progressService,
            Func<IFeedbackDialogViewModel> feedbackDialogViewModelProvider,
            global::Common.Settings.IProductVersion productVersion)
        {
            this.feedbackSender = feedbackSender;
            this.viewService = viewService;
            this.progressService = progressService;
            this.feedbackDialogViewModelProvider = feedbackDialogViewModelProvider;
            this.productVersion = productVersion;
        }

        public async Task ShowFeedbackDialogAsync(IViewModelBase owner)
        {
            var viewModel = this.feedbackDialogViewModelProvider();
            var result = this.viewService.ShowDialog<FeedbackDialog>(owner, viewModel);

            // Only an explicit true sends feedback; false or null leaves the method without
            // sending or showing anything.
            if (result == true)
            {
                try
                {
                    // The send task is created first and handed to the progress dialog, which
                    // displays while that task runs.
                    var task = this.feedbackSender.SendFeedbackAsync(viewModel.CurrentItem.Category, viewModel.Message);
                    await this.progressService.ShowProgressDialogAsync(
                        owner,
                        task,
                        Resources.HelpButtonControlViewModel_Feedback,
                        Resources.HelpButtonControlViewModel_FeedbackProgress);
                    this.viewService.ShowMessageBox(
                        owner,
                        Regex.Unescape(Resources.HelpButtonControlViewModel_FeedbackSent),
                        Resources.HelpButtonControlViewModel_FeedbackSentTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                catch (FeedbackException)
                {
                    this.viewService.ShowMessageBox(
                        owner,
                        Regex.Unescape(Resources.HelpButtonControlViewModel_FeedbackError),
                        Resources.HelpButtonControlViewModel_FeedbackSentTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }

        public bool IsReleaseBuild()
        {
            return Version.TryParse(this.productVersion.Value, out var v);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Autofac;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback;
using CameraCompanion.Components.Feedback.Private;
using CameraCompanion.Tests.SignIn;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.Feedback
{
    /// <summary>
    /// Feedback handed to the program's sender. The feedback dialog's view model takes the help service, whose launcher
    /// holds a WPF window that the test host cannot load: its rule is checked as the view model makes it.
    /// </summary>
    public sealed class FeedbackTests : IDisposable
    {
        private readonly WebServices webServices = new WebServices();

        public void Dispose()
        {
            webServices.Dispose();
        }

        [Fact]
        public async Task FeedbackHandedToTheSenderReachesTheWebServices()
        {
            using (var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices)))
            {
                await program.Resolve<IFeedbackSender>().SendFeedbackAsync(FeedbackCategory.Error, "The live view stops after an hour.");

                // Single throws unless exactly one feedback file was written, so a duplicate send
                // also fails the test.
                var sent = Directory.GetFiles(Path.Combine(webServices.Folder, "Feedback")).Single();
                using (var json = JsonDocument.Parse(File.ReadAllText(sent)))
                {
                    Assert.Equal("Error", json.RootElement.GetProperty("Category").GetString());
                    Assert.Equal("The live view stops after an hour.", json.RootElement.GetProperty("Message").GetString());
                    // The version sent must be the one reported by the program's own
                    // IProductVersion.
                    Assert.Equal(program.Resolve<IProductVersion>().Value, json.RootElement.GetProperty("ProductVersion").GetString());
                }
            }
        }

        [Fact]
        public void TheDialogTakesOnlyAMessageWithText()
        {
            var rule = new FeedbackValidator();

            Assert.True(rule.Validate("The live view stops after an hour."));
            // Whitespace alone counts as no text, the same as null.
            Assert.False(rule.Validate(" \t"));
            Assert.False(rule.Validate(null));
        }

        [Fact]
        public void TheDialogsOkCanExecuteOnlyWhileItsViewModelReportsNoError()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            using (var container = builder.Build())
            {
                // The help service is left out: its launcher holds a WPF window, and OK does not ask for help.
                var dialog = (FeedbackDialogViewModel)container.Resolve<IFeedbackDialogViewModel>(TypedParameter.From<global::Common.Help.IHelpService>(null));
                // Counts CanExecuteChanged raises, which shows that the command announces its
                // changes rather than only answering when asked.
                var requeried = 0;
                dialog.OkCommand.CanExecuteChanged += (sender, e) => requeried++;

                Assert.False(dialog.OkCommand.CanExecute(null));
                dialog.CurrentItem = dialog.FeedbackItems.First();
                // A category alone is not enough; OK also needs a message.
                Assert.False(dialog.OkCommand.CanExecute(null));
                dialog.Message = "The live view stops after an hour.";
                Assert.True(dialog.OkCommand.CanExecute(null));
                Assert.NotEqual(0, requeried);
            }
        }

        [Fact]
        public async Task FeedbackThatCannotReachTheWebServicesFailsAsAFeedbackException()
        {
            // A host in the reserved .example domain, so the send reaches no server and must fail.
            using (var program = new WebServicesProgram("http://feedback.example/"))
            {
                await Assert.ThrowsAsync<FeedbackException>(
                    () => program.Resolve<IFeedbackSender>().SendFeedbackAsync(FeedbackCategory.Information, "Works well."));
            }

            Assert.False(Directory.Exists(Path.Combine(webServices.Folder, "Feedback")));
        }
    }
}

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CameraCompanion.ApplicationWindow.Menu.Private.Feedback;
using CameraCompanion.Components.Feedback.Private;
using CameraCompanion.Tests.SignIn;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.Feedback
{
    public sealed class FeedbackTests : IDisposable
    {
        private readonly WebServices webServices = new WebServices();

        public void Dispose()
        {
            webServices.Dispose();
        }

        [Fact]
        public async Task FeedbackValidatedInTheDialogIsHandedToTheSenderAndReachesTheWebServices()
        {
            using (var program = new FeedbackProgram(WebServicesProgram.HostOf(webServices)))
            {
                var dialog = (FeedbackDialogViewModel)program.Resolve<Func<IFeedbackDialogViewModel>>()();
                Assert.NotNull(((IDataErrorInfo)dialog).Error);

                dialog.CurrentItem = dialog.FeedbackItems.Single(item => item.Category == FeedbackCategory.Error);
                dialog.Message = "The live view stops after an hour.";
                Assert.Null(((IDataErrorInfo)dialog).Error);

                await program.Resolve<IFeedbackSender>().SendFeedbackAsync(dialog.CurrentItem.Category, dialog.Message);

                var sent = Directory.GetFiles(Path.Combine(webServices.Folder, "Feedback")).Single();
                using (var json = JsonDocument.Parse(File.ReadAllText(sent)))
                {
                    Assert.Equal("Error", json.RootElement.GetProperty("Category").GetString());
                    Assert.Equal("The live view stops after an hour.", json.RootElement.GetProperty("Message").GetString());
                    Assert.Equal(program.Resolve<IProductVersion>().Value, json.RootElement.GetProperty("ProductVersion").GetString());
                }
            }
        }

        [Fact]
        public void FeedbackNeedsACategoryAndThenAMessageThatIsNotBlank()
        {
            using (var program = new FeedbackProgram(WebServicesProgram.HostOf(webServices)))
            {
                var dialog = (FeedbackDialogViewModel)program.Resolve<Func<IFeedbackDialogViewModel>>()();
                var errors = (IDataErrorInfo)dialog;

                dialog.Message = "Works well.";
                Assert.NotNull(errors["CurrentItem"]);

                dialog.CurrentItem = dialog.FeedbackItems.Single(item => item.Category == FeedbackCategory.Information);
                dialog.Message = null;
                Assert.Null(errors["CurrentItem"]);
                Assert.NotNull(errors["Message"]);

                dialog.Message = " \n ";
                Assert.NotNull(errors["Message"]);
                Assert.True(dialog.IsMessageEmpty);
            }
        }

        [Fact]
        public async Task FeedbackThatCannotReachTheWebServicesFailsAsAFeedbackException()
        {
            using (var program = new FeedbackProgram("http://feedback.example/"))
            {
                await Assert.ThrowsAsync<FeedbackException>(
                    () => program.Resolve<IFeedbackSender>().SendFeedbackAsync(FeedbackCategory.Information, "Works well."));
            }

            Assert.False(Directory.Exists(Path.Combine(webServices.Folder, "Feedback")));
        }
    }
}

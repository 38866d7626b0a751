// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Feedback): hands a user's feedback on a program to the maker's
// web services. The service is not rebuilt: each feedback received is kept in the web services' folder
// (Feedback/<time received>-<id>.json: the program, its version, the kind of feedback and its message).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.WebService;

namespace Telvonex.Web.Feedback
{
    public interface IFeedbackClient
    {
        Task SendFeedbackAsync(FeedbackReport feedback, CancellationToken ct);
    }

    public class FeedbackReport
    {
        public string Product { get; set; }

        public string ProductVersion { get; set; }

        public string Category { get; set; }

        public string Message { get; set; }

        public DateTime Received { get; set; }
    }

    public class FeedbackClient : IFeedbackClient
    {
        private readonly ITelvonexWebServiceHostsService hostsService;

        public FeedbackClient(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task SendFeedbackAsync(FeedbackReport feedback, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                var folder = WebServicesFolder.FromHosts(hostsService);
                var received = new FeedbackReport
                {
                    Product = feedback.Product,
                    ProductVersion = feedback.ProductVersion,
                    Category = feedback.Category,
                    Message = feedback.Message,
                    Received = DateTime.UtcNow
                };
                var name = received.Received.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N") + ".json";
                folder.Write(Path.Combine("Feedback", name), received);
            }, ct);
        }
    }
}

using System;
using System.Globalization;
using System.Net;
using CameraCompanion.Media.StreamingSessions;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Media.Video.Private
{
    /// <summary>
    /// The URLs the video element opens: a connection point of the local streaming-session server,
    /// http://127.0.0.1:port/identifier, and for a recording the position to start from (?position=ticks).
    /// </summary>
    internal class UrlBuilder : IUrlBuilder
    {
        private readonly IStreamingSessionService streamingSessionService;

        public UrlBuilder(IStreamingSessionService streamingSessionService)
        {
            Parameter.RequiresNotNull(streamingSessionService, nameof(streamingSessionService));

            this.streamingSessionService = streamingSessionService;
        }

        public Uri CreateLiveUrl(Guid identifier)
        {
            return new Uri(GetSessionUrl(identifier));
        }

        public Uri CreatePlaybackUrl(Guid identifier, TimeSpan position)
        {
            return new Uri(GetSessionUrl(identifier) + string.Format(CultureInfo.InvariantCulture, "?position={0}", position.Ticks));
        }

        private string GetSessionUrl(Guid identifier)
        {
            IPEndPoint endPoint = streamingSessionService.GetConnectionEndPoint();
            return string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}/{2}", endPoint.Address, endPoint.Port, identifier.ToString("D"));
        }
    }
}

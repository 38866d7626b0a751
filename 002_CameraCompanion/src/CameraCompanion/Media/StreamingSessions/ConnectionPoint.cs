/*
 * Base class for a streaming connection endpoint. It holds an identifier, the media server to
 * connect to and the callback that receives video information. Subclasses add their own settings
 * on top of these values, which are fixed at construction.
 */
using System;
using Telvonex.Core.Contracts;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Media.StreamingSessions
{
    public abstract class ConnectionPoint
    {
        protected ConnectionPoint(MediaServerInformation mediaServerInformation, Guid identifier, Action<VideoInformation> videoInfoAction)
        {
            // The server information and the callback both go through RequiresNotNull; the
            // identifier is a Guid value type, so it needs no check.
            mediaServerInformation.RequiresNotNull("mediaServerInformation");
            videoInfoAction.RequiresNotNull();

            Identifier = identifier;
            VideoInfoAction = videoInfoAction;
            MediaServerInformation = mediaServerInformation;
        }

        public Guid Identifier { get; private set; }

        public Action<VideoInformation> VideoInfoAction { get; private set; }

        public MediaServerInformation MediaServerInformation { get; private set; }
    }
}

using System;
using System.Net;
using Telvonex.Core.Contracts;


namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Holds information about the server address and credentials required to connect to the camera's media stream.
    /// </summary>
    public class MediaServerInformation
    {
        readonly string address;
        readonly int httpPort;
        readonly NetworkCredential credentials;
        readonly int videoSourceIndex;

        /// <summary>
        /// All values are set once here and exposed read-only. A null address or credentials is
        /// rejected.
        /// </summary>
        public MediaServerInformation(string address, int httpPort, NetworkCredential credentials, int videoSourceIndex)
        {
            Parameter.RequiresNotNull(address, "address");
            // Accepts 0 through 65535 inclusive, so port 0 passes.
            Parameter.Requires(httpPort >= 0 && httpPort <= UInt16.MaxValue, "Invalid HTTP port: {0}.", httpPort);
            Parameter.RequiresNotNull(credentials, "credentials");
            // Negative indexes are rejected; 0 is the first video source.
            Parameter.Requires(videoSourceIndex >= 0, "Invalid video source index: {0}", videoSourceIndex);

            this.address = address;
            this.httpPort = httpPort;
            this.credentials = credentials;
            this.videoSourceIndex = videoSourceIndex;
        }

        /// <summary>
        /// Address of the media server. Either a host name or an IP address.
        /// </summary>
        public string Address
        {
            get { return address; }
        }

        /// <summary>
        /// Primary HTTP port of the camera.
        /// </summary>
        public int HttpPort
        {
            get { return httpPort; }
        }

        /// <summary>
        /// Credentials that have to be used when authenticating the media request.
        /// </summary>
        public NetworkCredential Credentials
        {
            get { return credentials; }
        }

        /// <summary>
        /// Video source index, all but encoder devices (e.g. Q71 encoders) must have value 0.
        /// </summary>
        public int VideoSourceIndex
        {
            get { return videoSourceIndex; }
        }
    }
}

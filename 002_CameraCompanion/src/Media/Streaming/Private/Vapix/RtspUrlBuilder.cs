namespace CameraCompanion.Media.Streaming.Private.Vapix
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Telvonex.Core.Contracts;

    /// <summary>
    /// The mounting helper used for VAPIX media streams.
    /// </summary>
    internal class RtspUrlBuilder : IRtspUrlBuilder
    {
        #region IRtspUrlBuilder Members

        /// <summary>
        /// Create a live RTSP URL.
        /// </summary>
        /// <param name="address">Camera's address.</param>
        /// <param name="httpPort">The HTTP port.</param>
        /// <param name="videoSourceIndex">The video source index.</param>
        /// <param name="liveMediaConfiguration">The live media configuration.</param>
        /// <returns>Live RTSP URL.</returns>
        public Uri CreateLiveUrl(string address, int httpPort, int videoSourceIndex, ILiveMediaConfiguration liveMediaConfiguration)
        {
            Parameter.RequiresNotNull(address);
            Parameter.RequiresNotNull(liveMediaConfiguration);

            var queryParts = new UrlQueryParts();
            // The camera parameter is one-based, so index 0 gives camera=1.
            queryParts.Add("camera", videoSourceIndex + 1);

            // videocodec=h264 always comes before the configuration pairs. Those pairs keep their
            // order, and duplicate keys are not removed.
            AddVideoParameters(queryParts, liveMediaConfiguration);

            return GetTelvonexMediaUrl(address, httpPort, queryParts.ToString());
        }

        /// <summary>
        /// Create a playback RTSP URL.
        /// </summary>
        /// <param name="address">Camera's address.</param>
        /// <param name="httpPort">The HTTP port.</param>
        /// <param name="recordingIdentifier">The recording identifier.</param>
        /// <param name="pull">Optional indicator that camera will control unicast playback through RTSP parameters.</param>
        /// <returns>Playback RTSP URL.</returns>
        public Uri CreatePlaybackUrl(string address, int httpPort, string recordingIdentifier, bool pull = false)
        {
            Parameter.RequiresNotNull(address);
            Parameter.RequiresNotNull(recordingIdentifier);

            var queryParts = new UrlQueryParts();
            queryParts.Add("recordingid", recordingIdentifier);

            // Indicate that the client should handle the playback
            if (pull)
            {
                // pull appears only when true and is left out otherwise.
                queryParts.Add("pull", "1");
            }

            return GetTelvonexMediaUrl(address, httpPort, queryParts.ToString());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the Telvonex media URL.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="httpPort">The HTTP port.</param>
        /// <param name="queryString">The query string.</param>
        /// <returns>An Telvonex media URL.</returns>
        private static Uri GetTelvonexMediaUrl(string address, int httpPort, string queryString)
        {
            return
                new Uri(string.Format(CultureInfo.InvariantCulture, "rtsp://{0}:{1}/telvonex-media/media.amp?{2}", address, httpPort, queryString));
        }

        /// <summary>
        /// Add the schedule query parameters.
        /// </summary>
        /// <param name="queryParts">The query parts to append.</param>
        /// <param name="liveMediaConfiguration">The live media configuration.</param>
        private static void AddVideoParameters(UrlQueryParts queryParts, ILiveMediaConfiguration liveMediaConfiguration)
        {
            // Use H.264 encoding.
            queryParts.Add("videocodec", "h264");
            foreach (KeyValuePair<string, string> stream in liveMediaConfiguration.GetUrlStreamParameters())
            {
                queryParts.Add(stream.Key, stream.Value);
            }
        }

        #endregion
    }

    /// <summary>
    /// Create url parts. For RTSP streaming.
    /// </summary>
    internal class UrlQueryParts
    {
        #region Fields

        /// <summary>
        /// Url parts.
        /// </summary>
        private readonly List<string> parts = new List<string>();

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Add url parameter.
        /// </summary>
        /// <param name="parameter">Url parameter.</param>
        /// <param name="value">Url parameter value.</param>
        public void Add(string parameter, string value)
        {
            // Name and value are written as they are, with no escaping.
            this.parts.Add(string.Format(CultureInfo.InvariantCulture, "{0}={1}", parameter, value));
        }

        /// <summary>
        /// Add url parameter.
        /// </summary>
        /// <param name="parameter">Url parameter.</param>
        /// <param name="value">Url parameter value.</param>
        public void Add(string parameter, int value)
        {
            this.Add(parameter, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The to string.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Parts keep the order they were added in, and no parts gives an empty string.
            return string.Join("&", this.parts);
        }

        #endregion
    }
}

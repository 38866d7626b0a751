/*
 * Describes a connection point used for playback. It adds a required PlaybackConfiguration and two
 * frame rates to what the ConnectionPoint base holds.
 */
using System;
using System.Globalization;
using Telvonex.Core.Contracts;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Media.StreamingSessions
{
    public class PlaybackConnectionPoint : ConnectionPoint
    {
        public PlaybackConnectionPoint(MediaServerInformation mediaServerInformation, Guid identifier, Action<VideoInformation> videoInfoAction, PlaybackConfiguration playbackConfiguration, double frameRateLimit, double videoFrameRate)
            : base(mediaServerInformation, identifier, videoInfoAction)
        {
            // The configuration is checked before any property is set. The frame rates are not
            // range-checked, so zero or negative values are kept as given.
            Parameter.RequiresNotNull(playbackConfiguration);

            PlaybackConfiguration = playbackConfiguration;
            FrameRateLimit = frameRateLimit;
            VideoFrameRate = videoFrameRate;
        }

        public PlaybackConfiguration PlaybackConfiguration { get; private set; }

        /// <summary>
        /// Only FrameRateLimit keeps a public setter, so it alone can change after construction.
        /// </summary>
        public double FrameRateLimit { get; set; }

        public double VideoFrameRate { get; private set; }

        public override string ToString()
        {
            // The invariant culture keeps the text independent of the current thread's culture.
            return string.Format(CultureInfo.InvariantCulture, "PlaybackConnectionPoint {0}", Identifier);
        }
    }
}

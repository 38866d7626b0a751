/*
 * Connection point for live viewing. It adds a live media configuration and an optional callback
 * for data-rate updates to the base values.
 */
using System;
using System.Globalization;
using Telvonex.Core.Contracts;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Media.StreamingSessions
{
    public class LiveConnectionPoint : ConnectionPoint
    {
        public LiveConnectionPoint(MediaServerInformation mediaServerInformation, Guid identifier, Action<VideoInformation> videoInfoAction, Action<DataRate> updateDataRateAction, ILiveMediaConfiguration liveMediaConfiguration)
            : base(mediaServerInformation, identifier, videoInfoAction)
        {
            // Only the configuration goes through RequiresNotNull here, so the data-rate callback
            // is stored exactly as given.
            liveMediaConfiguration.RequiresNotNull();

            UpdateDataRateAction = updateDataRateAction;
            LiveMediaConfiguration = liveMediaConfiguration;
        }

        public ILiveMediaConfiguration LiveMediaConfiguration { get; private set; }

        public Action<DataRate> UpdateDataRateAction { get; private set; }

        /// <summary>
        /// Formats with the invariant culture, giving "LiveConnectionPoint " followed by the
        /// identifier Guid.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "LiveConnectionPoint {0}", Identifier);
        }
    }
}

using System;
using Telvonex.Core.Contracts;


namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Holds playback parameters, e.g. recording identifier, recording start time, duration, initial playback position etc.
    /// </summary>
    public class PlaybackConfiguration
    {
        readonly string recordingIdentifier;
        readonly DateTime recordingStartTime;
        readonly TimeSpan duration;
        readonly TimeSpan initialPosition;

        /// <summary>
        /// Only the identifier is checked. Start time, duration and position are taken as given,
        /// including negative spans.
        /// </summary>
        public PlaybackConfiguration(string recordingIdentifier, DateTime recordingStartTime, TimeSpan duration, TimeSpan initialPosition)
        {
            Parameter.RequiresNotNull(recordingIdentifier, "recordingIdentifier");
            this.recordingIdentifier = recordingIdentifier;
            this.recordingStartTime = recordingStartTime;
            this.duration = duration;
            this.initialPosition = initialPosition;
        }

        /// <summary>
        /// The identifier of the desired recording to playback.
        /// </summary>
        public string RecordingIdentifier
        {
            get { return recordingIdentifier; }
        }

        /// <summary>
        /// The start time of the recording.
        /// </summary>
        public DateTime RecordingStartTime
        {
            get { return recordingStartTime; }
        }

        /// <summary>
        /// The recording duration.
        /// </summary>
        public TimeSpan Duration
        {
            get { return duration; }
        }

        /// <summary>
        /// The start position for playback within the recording. One can configure playback to start from e.g. two minutes
        /// after a search results start point by setting this parameter to only 00:02:00.000.
        /// </summary>
        public TimeSpan InitialPosition
        {
            get { return initialPosition; }
        }
    }
}

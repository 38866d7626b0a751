using System;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// A part of a <see cref="Recording"/>, from <see cref="ClipStartTime"/> to <see cref="ClipStopTime"/>: the piece of the
    /// recording that the playback schedule plays, exports or shows in the timeline.
    /// </summary>
    public class RecordingClip
    {
        public RecordingClip(Recording recording, DateTime clipStartTime, DateTime clipStopTime)
        {
            Parameter.RequiresNotNull(recording, "recording");
            Parameter.Requires(clipStartTime <= clipStopTime, "Clip start time may not be greater than clip stop time. Start: {0} Stop: {1}", clipStartTime, clipStopTime);

            Recording = recording;
            ClipStartTime = clipStartTime;
            ClipStopTime = clipStopTime;
        }

        /// <summary>
        /// Gets the recording the clip is a part of.
        /// </summary>
        public Recording Recording { get; private set; }

        /// <summary>
        /// Gets the time the clip starts.
        /// </summary>
        public DateTime ClipStartTime { get; private set; }

        /// <summary>
        /// Gets the time the clip stops.
        /// </summary>
        public DateTime ClipStopTime { get; private set; }

        /// <summary>
        /// Gets the length of the clip.
        /// </summary>
        public TimeSpan ClipLength
        {
            get { return ClipStopTime - ClipStartTime; }
        }

        /// <summary>
        /// Gets the ID of the recording the clip is a part of.
        /// </summary>
        public string RecordingId
        {
            get { return Recording.RecordingId; }
        }

        /// <summary>
        /// Gets the start time of the whole recording; a position in the recording's stream is measured from it.
        /// </summary>
        public DateTime RecordingStartTime
        {
            get { return Recording.StartTime; }
        }

        /// <summary>
        /// Gets the category of the recording, e.g. continuous or motion.
        /// </summary>
        public RecordingCategory RecordingCategory
        {
            get { return Recording.RecordingCategory; }
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1:yyyy-MM-dd HH:mm:ss} - {2:yyyy-MM-dd HH:mm:ss}", RecordingId, ClipStartTime, ClipStopTime);
        }
    }
}

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// The clips chosen among clips that start at the same time: the one to play, the one the ready players keep and the one
    /// the timeline shows.
    /// </summary>
    internal class ClipsToBeScheduled
    {
        public ClipsToBeScheduled(RecordingClip highestQualityClip, RecordingClip lowestQualityClip, RecordingClip highestPriorityClip)
        {
            HighestQualityClip = highestQualityClip;
            LowestQualityClip = lowestQualityClip;
            HighestPriorityClip = highestPriorityClip;
        }

        public RecordingClip HighestQualityClip { get; private set; }

        public RecordingClip LowestQualityClip { get; private set; }

        public RecordingClip HighestPriorityClip { get; private set; }
    }
}

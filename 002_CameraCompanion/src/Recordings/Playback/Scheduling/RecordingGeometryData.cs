namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// Where a recording clip is drawn in a camera's timeline image: its left edge and width in pixels, the image's
    /// height, and the recording's category, which picks its colour.
    /// </summary>
    internal class RecordingGeometryData
    {
        public RecordingGeometryData(double x, double width, double height, RecordingCategory recordingCategory)
        {
            X = x;
            Width = width;
            Height = height;
            RecordingCategory = recordingCategory;
        }

        public double X { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public RecordingCategory RecordingCategory { get; private set; }
    }
}

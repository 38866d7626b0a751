/*
 * Pairs a data rate, which is passed to the DataRate base, with its VideoId.
 */
namespace CameraCompanion.Media.StreamingSessions
{
    public class VideoDataRate : DataRate
    {
        public VideoDataRate(VideoId videoId, double dataRate) : base(dataRate)
        {
            VideoId = videoId;
        }

        public VideoId VideoId { get; private set; }
    }
}

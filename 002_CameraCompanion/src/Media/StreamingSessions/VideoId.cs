using System;

namespace CameraCompanion.Media.StreamingSessions
{
    /// <summary>
    /// Identifies one video (a stream shown in one control), so that the data rates reported for it can be told apart.
    /// </summary>
    public sealed class VideoId : IEquatable<VideoId>
    {
        private readonly Guid id;

        private VideoId(Guid id)
        {
            this.id = id;
        }

        /// <summary>
        /// Creates a new video id, different from every other.
        /// </summary>
        public static VideoId NewId()
        {
            return new VideoId(Guid.NewGuid());
        }

        public bool Equals(VideoId other)
        {
            return other != null && id == other.id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as VideoId);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public override string ToString()
        {
            return id.ToString();
        }
    }
}

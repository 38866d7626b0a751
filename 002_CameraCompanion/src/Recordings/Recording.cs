using Telvonex.Core.Contracts;
using Telvonex.Vapix.Recordings;
using CameraCompanion.Cameras;
using System;

namespace CameraCompanion.Recordings
{
    /// <summary>
    /// Represents an interval of recorded images from a camera.
    /// </summary>
    public class Recording
    {
        public Recording(
            string recordingId,
            string diskId,
            int width,
            int height,
            float frameRate,
            DateTime startTime,
            DateTime stopTime,
            RecordingCategory recordingCategory,
            RecordingStatus status,
            bool locked
            )
        {
            // Start equal to stop is allowed, so a zero-length recording is valid; only a start
            // later than the stop fails here.
            Parameter.Requires(startTime <= stopTime, "Start time may not be greater than stop time. Start: {0} Stop: {1}", startTime, stopTime);
            this.RecordingId = recordingId;
            this.DiskId = diskId;
            this.Width = width;
            this.Height = height;
            this.FrameRate = frameRate;
            this.StartTime = startTime;
            this.StopTime = stopTime;
            this.RecordingCategory = recordingCategory;
            this.Status = status;
            this.Locked = locked;
        }

        /// <summary>
        /// Gets the recording ID.
        /// </summary>
        /// <remarks>
        /// Uniquely identifies the recording within a list of recordings.
        /// </remarks>
        public string RecordingId { get; private set; }

        /// <summary>
        /// Gets the ID of the disk the recording is stored on.
        /// </summary>
        public string DiskId { get; private set; }

        /// <summary>
        /// Gets the video width in pixels.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Gets the video height in pixels.
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// Gets the frame rate in fps.
        /// </summary>
        public float FrameRate { get; private set; }

        /// <summary>
        /// Gets the start time (in UTC).
        /// </summary>
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Gets the stop time (in UTC).
        /// </summary>
        public DateTime StopTime { get; private set; }

        /// <summary>
        /// Gets the recording category, e.g. continuous, manual, etc.
        /// </summary>
        public RecordingCategory RecordingCategory { get; private set; }

        /// <summary>
        /// Gets the status of the recording, e.g. Ok, Partial fault, etc...
        /// </summary>
        public RecordingStatus Status { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this recording is locked.
        /// </summary>
        public bool Locked { get; private set; }

        /// <summary>
        /// Returns a new instance rather than changing this one, since all properties have private
        /// setters. The new stop time goes through the same constructor check, so it must not be
        /// earlier than StartTime.
        /// </summary>
        public Recording WithStopTime(DateTime stopTime)
        {
            return new Recording(
                RecordingId, 
                DiskId, 
                Width, 
                Height, 
                FrameRate, 
                StartTime, 
                stopTime, 
                RecordingCategory,
                Status,
                Locked);
        }
    }
}

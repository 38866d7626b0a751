namespace CameraCompanion.Media.Status.Private
{
    using Telvonex.Core.Contracts;

    /// <summary>
    /// The playback speed control status.
    /// </summary>
    /// <seealso cref="CameraCompanion.Media.Status.CameraStatusBase" />
    internal class PlaybackSpeedStatus : CameraStatusBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlaybackSpeedStatus"/> class.
        /// </summary>
        /// <param name="playbackSpeed">The playback speed.</param>
        public PlaybackSpeedStatus(double playbackSpeed)
        {
            // Zero is rejected as well, not only negative speeds.
            Parameter.Requires(playbackSpeed > 0, "Negative playback speed not allowed.");
            UpdateSpeed(playbackSpeed);
        }

        /// <summary>
        /// Gets or sets the playback speed text.
        /// </summary>
        public string PlaybackSpeedText
        {
            get
            {
                return Property(() => this.PlaybackSpeedText);
            }

            set
            {
                Property(() => this.PlaybackSpeedText, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the statuses speed  ratio has been updated.
        /// </summary>
        public bool HasNewSpeedRatio
        {
            get
            {
                return Property(() => this.HasNewSpeedRatio);
            }

            set
            {
                Property(() => this.HasNewSpeedRatio, value);
            }
        }

        /// <summary>
        /// Updates the speed text shown.
        /// </summary>
        /// <param name="playbackSpeed">The playback speed.</param>
        private void UpdateSpeed(double playbackSpeed)
        {
            if (playbackSpeed >= 1)
            {
                // This uses the current culture, so 1.5 may show as "1,5x". 2.0 shows as "2x".
                this.PlaybackSpeedText = playbackSpeed + "x";
            }
            else
            {
                // Below 1, the code picks the smallest power of two from 2 to 16 whose reciprocal
                // is at most the speed. For example, 0.5 gives "1/2x" and 0.3 gives "1/4x". For
                // speeds below 1/16 the text is left unchanged, which is null in the constructor.
                for (int speedValue = 2; speedValue <= 16; speedValue *= 2)
                {
                    if (playbackSpeed * speedValue >= 1)
                    {
                        this.PlaybackSpeedText = "1/" + speedValue + "x";
                        break;
                    }
                }
            }

            // This is set on every update, and nothing here clears it.
            this.HasNewSpeedRatio = true;
        }
    }
}

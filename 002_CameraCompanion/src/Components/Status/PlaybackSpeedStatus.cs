/*
 * Status view model that turns a positive playback speed into display text such as "2x" or "1/4x"
 * and marks that a new ratio is available. The speed is fixed at construction, so the text is
 * computed only once.
 */
namespace CameraCompanion.Components.Status
{
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm.Extensions;

    public class PlaybackSpeedStatus : CameraStatusBase
    {
        public PlaybackSpeedStatus(double playbackSpeed)
        {
            // The check is strictly greater than zero, so a speed of zero is rejected as well as
            // negative values.
            Parameter.Requires(playbackSpeed > 0, "Negative playback speed not allowed.");
            this.UpdateSpeed(playbackSpeed);
        }

        public string PlaybackSpeedText
        {
            get
            {
                return this.Property(() => this.PlaybackSpeedText);
            }

            set
            {
                this.Property(() => this.PlaybackSpeedText, value);
            }
        }

        public bool HasNewSpeedRatio
        {
            get
            {
                return this.Property(() => this.HasNewSpeedRatio);
            }

            set
            {
                this.Property(() => this.HasNewSpeedRatio, value);
            }
        }

        private void UpdateSpeed(double playbackSpeed)
        {
            if (playbackSpeed >= 1)
            {
                // Speeds of 1 or more use the default double-to-string conversion, so 1.5 becomes
                // "1.5x" in the current culture's format.
                this.PlaybackSpeedText = playbackSpeed + "x";
            }
            else
            {
                // Check speeds from 1/2 to 1/16
                const int DoubleTimeFactor = 2;
                // Tries divisors 2, 4, 8 and 16 and uses the first one where speed × divisor
                // reaches 1; 0.3 gives 0.6 at 2 and 1.2 at 4, so the text is "1/4x", while 0.05
                // matches none and leaves the text unset.
                for (var divisor = DoubleTimeFactor; divisor <= 16; divisor *= DoubleTimeFactor)
                {
                    if (playbackSpeed * divisor >= 1)
                    {
                        this.PlaybackSpeedText = "1/" + divisor + "x";
                        break;
                    }
                }
            }

            // Set every time, including when no divisor matched.
            this.HasNewSpeedRatio = true;
        }
    }
}

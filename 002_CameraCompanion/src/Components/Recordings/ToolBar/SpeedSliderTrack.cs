/*
 * A Track that lays out its thumb as a needle rotating around its bottom centre. The thumb's angle
 * comes from the current Value instead of the thumb sliding along the track.
 */
namespace CameraCompanion.Components.Recordings.ToolBar
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public class SpeedSliderTrack : Track
    {
        /// <summary>
        /// Relative coordinates: horizontally centred, at the bottom edge, so the thumb pivots
        /// about its base.
        /// </summary>
        private readonly Point transformOrigin = new Point(0.5, 1);
        private const double StartAngle = Math.PI * 1.25;
        private const double EndAngleOffset = Math.PI / 2;
        private const double RotationOffset = 90;

        private double ValueAngle
        {
            get
            {
                // Starts at 1.25π rad (225°) and adds a quarter turn scaled by Value over the
                // range; with Minimum 0 and Maximum 10, Value 0 gives 225° and Value 10 gives
                // 315°, before the 90° offset.
                return StartAngle + (EndAngleOffset * this.Value) / (this.Maximum - this.Minimum);
            }
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // After the base arrange, the thumb is re-arranged centred horizontally at the top
            // with its desired size, replacing the base position, and then rotated.
            base.ArrangeOverride(arrangeSize);

            if (this.Thumb != null)
            {
                this.Thumb.Arrange(new Rect(new Point((arrangeSize.Width - this.Thumb.DesiredSize.Width) / 2, 0), this.Thumb.DesiredSize));
                this.Thumb.RenderTransformOrigin = this.transformOrigin;
                this.Thumb.RenderTransform = new RotateTransform
                {
                    Angle = ToDegrees(this.ValueAngle) + RotationOffset
                };
            }

            // Always claims the full size it was given.
            return arrangeSize;
        }

        private static double ToDegrees(double radians)
        {
            return radians * 180 / Math.PI;
        }
    }
}

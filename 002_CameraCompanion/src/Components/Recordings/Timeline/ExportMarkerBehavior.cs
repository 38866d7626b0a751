/*
 * Attached to a Thumb, this keeps the marker's Canvas.Left in step with a normalized Position, the
 * fraction of AvailableWidth at which the marker sits. Dragging turns the pixel offset into a new
 * Position. The Position callback then moves the thumb and republishes PixelPosition, so
 * Canvas.Left is written only from the property callbacks. A width change reapplies the stored
 * fraction, keeping the marker at the same relative place when the timeline resizes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Recordings.Timeline
{
    public class ExportMarkerBehavior : BehaviorBase<Thumb>
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position),
            typeof(double),
            typeof(ExportMarkerBehavior),
            new PropertyMetadata(PositionChanged));

        public static readonly DependencyProperty PixelPositionProperty = DependencyProperty.Register(
            nameof(PixelPosition), typeof(double), typeof(ExportMarkerBehavior));

        public static readonly DependencyProperty AvailableWidthProperty =
            DependencyProperty.Register(
                nameof(AvailableWidth),
                typeof(double),
                typeof(ExportMarkerBehavior),
                new PropertyMetadata(AvailableWidthChanged));
        
        public static readonly DependencyProperty TimelinePixelWidthProperty =
            DependencyProperty.Register(
                nameof(TimelinePixelWidth),
                typeof(double),
                typeof(ExportMarkerBehavior));

        public double Position
        {
            get { return (double)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public double PixelPosition
        {
            get { return (double)GetValue(PixelPositionProperty); }
            set { SetValue(PixelPositionProperty, value); }
        }

        public double AvailableWidth
        {
            get { return (double)GetValue(AvailableWidthProperty); }
            set { SetValue(AvailableWidthProperty, value); }
        }
        
        public double TimelinePixelWidth
        {
            get { return (double)GetValue(TimelinePixelWidthProperty); }
            set { SetValue(TimelinePixelWidthProperty, value); }
        }

        /// <summary>
        /// Canvas.Left reads NaN until it is set, and that counts as 0 here. The setter skips the
        /// write while no thumb is attached, because the Position or AvailableWidth callbacks may
        /// run before then.
        /// </summary>
        private double ThumbPosition
        {
            get
            {
                var position = Canvas.GetLeft(AssociatedObject);
                return double.IsNaN(position) ? 0 : position;
            }
            set
            {
                if (AssociatedObject != null)
                {
                    Canvas.SetLeft(AssociatedObject, value);
                }
            }
        }

        protected override void Initialize()
        {
            AssociatedObject.DragDelta += ExportMarkerDragDelta;
        }

        protected override void Uninitialize()
        {
            AssociatedObject.DragDelta -= ExportMarkerDragDelta;
        }

        private void ExportMarkerDragDelta(object sender, DragDeltaEventArgs e)
        {
            // A zero width would divide by zero below, so drags are ignored until a width is
            // known.
            if (AvailableWidth != 0)
            {
                // Example: with width 400, left 100 and a drag of +20, the new left is 120 and
                // Position becomes 0.3. The Position callback then sets Canvas.Left to 0.3 × 400 =
                // 120.
                var adjustedLeft = ThumbPosition + e.HorizontalChange;
                Position = adjustedLeft / AvailableWidth;
                PixelPosition = adjustedLeft;
            }
        }

        private static void PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (ExportMarkerBehavior)d;
            behavior.ThumbPosition = (double)e.NewValue * behavior.AvailableWidth;
            behavior.PixelPosition = behavior.ThumbPosition;
        }

        private static void AvailableWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (ExportMarkerBehavior)d;
            // Reapplies the fraction to the new width, so Position 0.3 moves the thumb from 120 to
            // 240 when the width goes from 400 to 800. The width is also copied to
            // TimelinePixelWidth.
            behavior.ThumbPosition = behavior.Position * behavior.AvailableWidth;
            behavior.PixelPosition = behavior.ThumbPosition;
            behavior.TimelinePixelWidth = behavior.AvailableWidth;
        }
    }
}

/*
 * Drives zooming and scrolling of a timeline made of an image list inside a scroll viewer, with a
 * thumb on a canvas marking the playback position. The zoomed image width is computed as the
 * viewport width times ZoomLevel. The horizontal offset picks the visible part, which
 * CalculateZoomStartEnd turns into ZoomStartTime and ZoomEndTime within DateTimeInterval.
 * PlaybackPosition, an offset from the interval start, places the thumb proportionally; clicks and
 * thumb drags write to it, and the thumb then moves through its change callback. Mouse wheel and
 * two-finger pinch change ZoomLevel, one-finger touch pans, and the scroll offset is kept in a
 * static field across detach and reload.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Timeline;
using CameraCompanion.Recordings.Timeline.Private;

namespace CameraCompanion.Components.Recordings.Timeline
{
    public class ZoomScrollBehavior : BehaviorBase<TimelineControl>
    {
        #region Dependency properties
        public static readonly DependencyProperty ImageScrollViewerProperty = DependencyProperty.Register("ImageScrollViewer", typeof(ScrollViewer), typeof(ZoomScrollBehavior));
        public static readonly DependencyProperty ImageListBoxProperty = DependencyProperty.Register("ImageListBox", typeof(ListBox), typeof(ZoomScrollBehavior));
        public static readonly DependencyProperty TimelineImageWidthProperty = DependencyProperty.Register("TimelineImageWidth", typeof(double), typeof(ZoomScrollBehavior), new PropertyMetadata(TimelineImageWidthChanged));
        public static readonly DependencyProperty DateTimeIntervalProperty = DependencyProperty.Register("DateTimeInterval", typeof(DateTimeInterval), typeof(ZoomScrollBehavior), new PropertyMetadata(DateTimeIntervalChanged));
        public static readonly DependencyProperty ZoomStartTimeProperty = DependencyProperty.Register("ZoomStartTime", typeof(DateTime), typeof(ZoomScrollBehavior));
        public static readonly DependencyProperty ZoomEndTimeProperty = DependencyProperty.Register("ZoomEndTime", typeof(DateTime), typeof(ZoomScrollBehavior));
        public static readonly DependencyProperty PlaybackPositionProperty = DependencyProperty.Register("PlaybackPosition", typeof(TimeSpan), typeof(ZoomScrollBehavior), new PropertyMetadata(PlaybackPositionChanged));
        public static readonly DependencyProperty ThumbProperty = DependencyProperty.Register("Thumb", typeof(Thumb), typeof(ZoomScrollBehavior));
        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(ZoomScrollBehavior), new PropertyMetadata(ZoomLevelChanged));
        public static readonly DependencyProperty IsMouseDownProperty = DependencyProperty.Register("IsMouseDown", typeof(bool), typeof(ZoomScrollBehavior));

        public ScrollViewer ImageScrollViewer
        {
            get
            {
                return (ScrollViewer)GetValue(ImageScrollViewerProperty);
            }

            set
            {
                SetValue(ImageScrollViewerProperty, value);
            }
        }

        public ListBox ImageListBox
        {
            get
            {
                return (ListBox)GetValue(ImageListBoxProperty);
            }

            set
            {
                SetValue(ImageListBoxProperty, value);
            }
        }

        public double TimelineImageWidth
        {
            get
            {
                return (double)GetValue(TimelineImageWidthProperty);
            }

            set
            {
                SetValue(TimelineImageWidthProperty, value);
            }
        }

        public DateTimeInterval DateTimeInterval
        {
            get
            {
                return (DateTimeInterval)GetValue(DateTimeIntervalProperty);
            }

            set
            {
                SetValue(DateTimeIntervalProperty, value);
            }
        }

        public DateTime ZoomStartTime
        {
            get
            {
                return (DateTime)GetValue(ZoomStartTimeProperty);
            }

            set
            {
                SetValue(ZoomStartTimeProperty, value);
            }
        }

        public DateTime ZoomEndTime
        {
            get
            {
                return (DateTime)GetValue(ZoomEndTimeProperty);
            }

            set
            {
                SetValue(ZoomEndTimeProperty, value);
            }
        }

        public TimeSpan PlaybackPosition
        {
            get
            {
                return (TimeSpan)GetValue(PlaybackPositionProperty);
            }

            set
            {
                SetValue(PlaybackPositionProperty, value);
            }
        }

        public Thumb Thumb
        {
            get
            {
                return (Thumb)GetValue(ThumbProperty);
            }

            set
            {
                SetValue(ThumbProperty, value);
            }
        }

        public double ZoomLevel
        {
            get
            {
                return (double)GetValue(ZoomLevelProperty);
            }

            set
            {
                SetValue(ZoomLevelProperty, value);
            }
        }

        public bool IsMouseDown
        {
            get
            {
                return (bool)GetValue(IsMouseDownProperty);
            }

            set
            {
                SetValue(IsMouseDownProperty, value);
            }
        }

        /// <summary>
        /// Reads and writes the thumb's Canvas.Left. NaN and negative values are clamped to 0 and
        /// values past the image width to that width, e.g. 2500 on a 2000 wide image becomes 2000.
        /// If the clamped thumb then lies outside the visible part, the view scrolls to it.
        /// </summary>
        public double ThumbPosition
        {
            get
            {
                return Canvas.GetLeft(Thumb);
            }

            set
            {
                if (double.IsNaN(value))
                {
                    Canvas.SetLeft(Thumb, 0);
                }
                else if (value < 0)
                {
                    Canvas.SetLeft(Thumb, 0);
                }
                else if (value > TimelineImageWidth)
                {
                    Canvas.SetLeft(Thumb, TimelineImageWidth);
                }
                else
                {
                    Canvas.SetLeft(Thumb, value);
                }

                if (IsThumbOutsideTimelineViewport())
                {
                    ScrollToThumbPosition();
                }
            }
        }
        #endregion

        /// <summary>
        /// Static, so one saved offset is shared by every instance: the last detached behavior
        /// stores it, and any attached scroll viewer that loads later is scrolled to it.
        /// </summary>
        private static double horizontalScrollOffset;
        /// <summary>
        /// Minimum gap between handled touch deltas, compared against event Timestamp values;
        /// deltas arriving sooner are ignored.
        /// </summary>
        private const int TicksBetweenTouches = 500;
        /// <summary>
        /// Zoom and offset are captured when a manipulation starts, so each delta applies the
        /// cumulative gesture to these values instead of compounding on the last delta.
        /// </summary>
        private double zoomAtManipulationStart;
        private double horizontalOffsetAtManipulationStart;
        /// <summary>
        /// Latches true once two fingers are seen and stays so until the next manipulation starts.
        /// </summary>
        private bool isZooming;
        private int timeAtLastTouch;

        #region EventHandlers
        public void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PerformTimelineClick(Mouse.GetPosition(ImageListBox).X);
        }
        #endregion

        /// <summary>
        /// xPosition is relative to the image list, so it maps directly onto the zoomed image. Each
        /// item's selection is first set to its hover state, which selects the item under the
        /// pointer.
        /// </summary>
        public void PerformTimelineClick(double xPosition)
        {
            foreach (var item in ImageListBox.Items)
            {
                var timelineControlItemViewModel = (ITimelineControlItemViewModel)item;
                timelineControlItemViewModel.IsSelected = timelineControlItemViewModel.IsHovered;
            }

            // IsMouseDown is set only around the PlaybackPosition change, so listeners treat this
            // seek as user input.
            IsMouseDown = true;
            {
                // Example: an image width of 2000, a click at 500 and a 4 hour interval give 0.25
                // and a position of 1 hour.
                var percentage = xPosition / TimelineImageWidth;
                PlaybackPosition = TimeSpanFromTicks(percentage * DateTimeInterval.Duration.Ticks);
            }
            
            IsMouseDown = false;
        }

        #region Overrides
        /// <summary>
        /// ImageScrollViewer, Thumb and ImageListBox are dereferenced here, so they must be set
        /// before the behavior is attached.
        /// </summary>
        protected override void Initialize()
        {
            AssociatedObject.PreviewMouseWheel += AssociatedObjectPreviewMouseWheel;
            ImageScrollViewer.ScrollChanged += ImageScrollViewerScrollChanged;
            ImageScrollViewer.SizeChanged += ImageScrollViewerSizeChanged;
            ImageScrollViewer.Loaded += ImageScrollViewerLoaded;
            ImageScrollViewer.ManipulationDelta += ManipulationDelta;
            ImageScrollViewer.ManipulationStarted += ManipulationStarted;
            Thumb.DragDelta += ThumbDragDelta;
            ImageListBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        }

        protected override void Uninitialize()
        {
            AssociatedObject.PreviewMouseWheel -= AssociatedObjectPreviewMouseWheel;
            ImageScrollViewer.ScrollChanged -= ImageScrollViewerScrollChanged;
            ImageScrollViewer.SizeChanged -= ImageScrollViewerSizeChanged;
            ImageScrollViewer.Loaded -= ImageScrollViewerLoaded;
            ImageScrollViewer.ManipulationDelta -= ManipulationDelta;
            ImageScrollViewer.ManipulationStarted -= ManipulationStarted;
            Thumb.DragDelta -= ThumbDragDelta;
            ImageListBox.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;

            // The offset saved here is what the Loaded handler restores on a later attach.
            horizontalScrollOffset = ImageScrollViewer.HorizontalOffset;
        }
        #endregion

        #region Event handlers
        private static void ImageScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            ((ScrollViewer)sender).ScrollToHorizontalOffset(horizontalScrollOffset);
        }

        private static void PlaybackPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomScrollBehavior)d).UpdateThumbPosition();
        }

        private static void ZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomScrollBehavior)d).UpdateZoomStep();
        }

        /// <summary>
        /// A new image width moves the thumb to the same fraction of the interval at the new scale.
        /// </summary>
        private static void TimelineImageWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomScrollBehavior)d).UpdateThumbPosition();
        }

        /// <summary>
        /// A new interval only recomputes the visible start and end; the thumb is not moved here.
        /// </summary>
        private static void DateTimeIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomScrollBehavior)d).CalculateZoomStartEnd();
        }

        private void ThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The thumb is not moved directly: the new position becomes a playback offset, and the
            // PlaybackPosition callback places the thumb, clamped by ThumbPosition.
            var thumbPositionToSet = ThumbPosition + e.HorizontalChange;
            var percentage = thumbPositionToSet / TimelineImageWidth;
            PlaybackPosition = TimeSpanFromTicks(percentage * DateTimeInterval.Duration.Ticks);
        }

        private void AssociatedObjectPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                // Any positive wheel delta doubles ZoomLevel and any other halves it, regardless
                // of its size, with no bound here. Marking the event handled keeps the scroll
                // viewer from scrolling as well.
                ZoomLevel = ZoomLevel * 2.0;
            }
            else
            {
                ZoomLevel = ZoomLevel / 2.0;
            }
            
            e.Handled = true;
        }

        private void ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            zoomAtManipulationStart = ZoomLevel;
            horizontalOffsetAtManipulationStart = ImageScrollViewer.HorizontalOffset;
            // Seeding the timestamp here means deltas within the gap after the start are skipped
            // too.
            timeAtLastTouch = e.Timestamp;
            isZooming = false;
        }

        private void ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (Math.Abs(timeAtLastTouch - e.Timestamp) > TicksBetweenTouches)
            {
                timeAtLastTouch = e.Timestamp;
                if (isZooming == false && e.Manipulators.Count() == 2)
                {
                    isZooming = true;
                }
                if (isZooming)
                {
                    // Scale is cumulative since the start, so pinching to twice the size from a
                    // zoom of 3 sets 6.
                    ZoomLevel = (e.CumulativeManipulation.Scale.X * zoomAtManipulationStart);
                    return;
                }

                //The actual touch translation seems a bit off, so only using the horizontal one for now.
                var horizontalOffsetToSet = horizontalOffsetAtManipulationStart - e.CumulativeManipulation.Translation.X;
                // Moving a finger right by 100 pixels scrolls 100 pixels to the left of the start
                // offset, so the content follows the finger.
                ImageScrollViewer.ScrollToHorizontalOffset(horizontalOffsetToSet);
            }
        }

        private void ImageScrollViewerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The width is set first because the visible times are computed by dividing by it.
            CalculateTimelineImageWidth(e.NewSize.Width);
            CalculateZoomStartEnd();
        }

        private void ImageScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CalculateTimelineImageWidth(Math.Abs(e.ViewportWidth + e.ViewportWidthChange));
            CalculateZoomStartEnd();
        }
        #endregion
        #region Helper methods
        private void UpdateThumbPosition()
        {
            if (DateTimeInterval != null)
            {
                // Example: a position of 1 hour in a 4 hour interval on a 2000 wide image gives
                // 500. A zero-length interval gives NaN or infinity here, which the ThumbPosition
                // setter clamps.
                double percentageToMove = PlaybackPosition.Ticks / (double)DateTimeInterval.Duration.Ticks;
                ThumbPosition = percentageToMove * TimelineImageWidth;
            }
        }

        private void UpdateZoomStep()
        {
            // Order matters: the width at the new zoom must exist before the scroll is computed
            // from it, and the visible times are then read from the resulting offset.
            CalculateTimelineImageWidth(ImageScrollViewer.ViewportWidth);
            ScrollToThumbPosition();
            CalculateZoomStartEnd();
        }

        private bool IsThumbOutsideTimelineViewport()
        {
            // Outside means past the right edge of the visible part or before its left edge.
            if (ThumbPosition > ImageScrollViewer.HorizontalOffset + ImageScrollViewer.ViewportWidth)
            {
                return true;
            }

            if (ThumbPosition < ImageScrollViewer.HorizontalOffset)
            {
                return true;
            }
            
            return false;
        }

        private void CalculateTimelineImageWidth(double newTimelineControlWidth)
        {
            // A zero or negative width, as before layout, is ignored and the previous width is
            // kept; setting the width fires the callback that repositions the thumb.
            if (newTimelineControlWidth > 0)
            {
                TimelineImageWidth = newTimelineControlWidth * ZoomLevel;
            }
        }

        private void ScrollToThumbPosition()
        {
            if (TimelineImageWidth <= 0)
            {
                return;
            }

            double percentage = ThumbPosition / TimelineImageWidth;
            double widthToMove = percentage * ImageScrollViewer.ViewportWidth;

            // Places the view so the thumb sits at the same fraction across the viewport as across
            // the whole image. With width 4000, viewport 1000 and the thumb at 2000, the offset is
            // 1500 and the thumb is centred; a thumb at 0 or 4000 gives offsets 0 or 3000.
            double scrollViewerHorizontalOffsetToSet = ThumbPosition - widthToMove;
            
            ImageScrollViewer.ScrollToHorizontalOffset(scrollViewerHorizontalOffsetToSet);
        }

        private void CalculateZoomStartEnd()
        {
            if (DateTimeInterval == null || TimelineImageWidth <= 0)
            {
                return;
            }

            // Example: width 4000, offset 1000, viewport 1000 and an 8 hour interval give
            // fractions 0.25 and 0.5, so the visible times are 2 and 4 hours after the start.
            double currentViewportEndEdgeHorizontalOffset = ImageScrollViewer.HorizontalOffset + ImageScrollViewer.ViewportWidth;
            double viewportOffsetPercentage = currentViewportEndEdgeHorizontalOffset / TimelineImageWidth;

            var fullInterval = DateTimeInterval.Duration;

            var startTimeFraction = ImageScrollViewer.HorizontalOffset / TimelineImageWidth;

            // Time to seek/goto
            ZoomStartTime = DateTimeInterval.Start + TimeSpanFromTicks(fullInterval.Ticks * startTimeFraction);

            // Used to show interval
            ZoomEndTime = DateTimeInterval.Start + TimeSpanFromTicks(fullInterval.Ticks * viewportOffsetPercentage);
        }

        private static TimeSpan TimeSpanFromTicks(double ticks)
        {
            // The cast truncates toward zero, dropping any fraction of a tick.
            return TimeSpan.FromTicks((long)ticks);
        }
        #endregion
    }
}

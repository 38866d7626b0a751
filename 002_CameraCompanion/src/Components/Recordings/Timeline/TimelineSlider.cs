/*
 * Extends the WPF Slider so that its value stands for a moment inside DateTimeInterval. During a
 * thumb drag, the built-in automatic tool tip, reached through reflection on a private Slider
 * field, is rewritten from a number to the matching local time. IsMouseDown is true while the
 * pointer is pressed on the slider and during each keyboard or track step, so code bound to it can
 * tell user-driven value changes apart. Presses are also re-raised as MouseDown events, and
 * entering the thumb with the left button held starts a drag as if the thumb had been clicked.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Components.Recordings.Timeline
{
    public class TimelineSlider : Slider
    {
        #region Fields

        public static readonly DependencyProperty DateTimeIntervalProperty = DependencyProperty.Register("DateTimeInterval", typeof(DateTimeInterval), typeof(TimelineSlider));
        public static readonly DependencyProperty HoursToStepProperty = DependencyProperty.Register("HoursToStep", typeof(double), typeof(TimelineSlider));
        public static readonly DependencyProperty IsMouseDownProperty = DependencyProperty.Register("IsMouseDown", typeof(bool), typeof(TimelineSlider));
        
        #endregion

        #region Properties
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

        public double HoursToStep
        {
            get
            {
                return (double)GetValue(HoursToStepProperty);
            }

            set
            {
                SetValue(HoursToStepProperty, value);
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

        private ToolTip autoToolTip;
        private ToolTip AutoToolTip
        {
            get
            {
                if (autoToolTip == null)
                {
                    // The tool tip lives in a private Slider field; once found it is cached, and
                    // the lookup repeats only while the base slider has not yet created it.
                    FieldInfo fi = typeof(Slider).GetField("_autoToolTip", BindingFlags.Instance | BindingFlags.NonPublic);
                    autoToolTip = fi.GetValue(this) as ToolTip;
                }

                return autoToolTip;
            }
        }

        #endregion

        private Thumb thumb;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooking the previous thumb first keeps a re-applied template from leaving a
            // handler on an old thumb or adding a second one to the same thumb.
            if (thumb != null)
            {
                thumb.MouseEnter -= ThumbMouseEnter;
            }

            // The thumb is taken from the track template part named PART_Track.
            thumb = ((Track)GetTemplateChild("PART_Track")).Thumb;

            if (thumb != null)
            {
                thumb.MouseEnter += ThumbMouseEnter;
            }
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);

            // The tool tip is reformatted after the base drag handling has run, so it shows a time
            // for the current thumb value.
            FormatAutoToolTipContent();
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);

            FormatAutoToolTipContent();
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            IsMouseDown = true;

            // The event is raised as a left-button press whatever button was actually pressed.
            RaiseMouseDownEvent(e, MouseButton.Left);
        }

        protected override void OnIncreaseSmall()
        {
            // IsMouseDown is true only for the span of the base step, so a value change that the
            // step causes is seen with IsMouseDown set; the three overrides below follow the same
            // pattern.
            IsMouseDown = true;

            base.OnIncreaseSmall();

            IsMouseDown = false;
        }

        protected override void OnDecreaseSmall()
        {
            IsMouseDown = true;

            base.OnDecreaseSmall();

            IsMouseDown = false;
        }

        protected override void OnIncreaseLarge()
        {
            IsMouseDown = true;

            base.OnIncreaseLarge();

            IsMouseDown = false;
        }

        protected override void OnDecreaseLarge()
        {
            IsMouseDown = true;

            base.OnDecreaseLarge();

            IsMouseDown = false;
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            ((UIElement)e.OriginalSource).ReleaseMouseCapture();

            // Capture is released on the element the press came from, such as the thumb, before
            // IsMouseDown is cleared.
            IsMouseDown = false;
        }

        private void FormatAutoToolTipContent()
        {
            var value = System.Convert.ToDouble(AutoToolTip.Content, CultureInfo.CurrentCulture);
            
            // The content is divided by the slider's range to get a fraction: with Minimum 0 and
            // Maximum 100, a value of 25 becomes 0.25, which over a one hour interval is 900
            // seconds after its start.
            value /= Maximum - Minimum;

            var offsetSeconds = value * this.DateTimeInterval.Duration.TotalSeconds;

            var time = this.DateTimeInterval.Start.AddSeconds(offsetSeconds);

            // For an interval starting at 10:00 local, that example shows as 10:15:00 in the long
            // time format.
            this.AutoToolTip.Content = time.ToLocalTime().ToLongTimeString();
        }

        private void ThumbMouseEnter(object sender, MouseEventArgs e)
        {
            // Sliding onto the thumb with the left button already held synthesizes a
            // MouseLeftButtonDown on it, so the thumb begins a drag as a direct click would, and
            // MouseDown is raised on the slider as well.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var thumbClickArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
                thumbClickArgs.RoutedEvent = MouseLeftButtonDownEvent;
                ((Thumb)sender).RaiseEvent(thumbClickArgs);

                RaiseMouseDownEvent(e, MouseButton.Left);
            }
        }

        private void RaiseMouseDownEvent(MouseEventArgs e, MouseButton mouseButton)
        {
            // The new event reuses the device and timestamp of the original one.
            var timelineClickArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, mouseButton);
            timelineClickArgs.RoutedEvent = MouseDownEvent;
            
            RaiseEvent(timelineClickArgs);
        }
    }
}

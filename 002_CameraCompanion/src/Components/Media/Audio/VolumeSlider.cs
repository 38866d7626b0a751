using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CameraCompanion.Components.Media.Audio
{
    /// <summary>
    /// Slider where moving onto the thumb with the left button held starts a thumb drag, and mouse
    /// capture is released on every button release.
    /// </summary>
    public class VolumeSlider : Slider
    {
        private const string TrackName = "PART_Track";
        private Thumb thumb;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (thumb != null)
            {
                // The template can be applied more than once; unhooking the previous thumb avoids
                // leaving a handler on it.
                thumb.MouseEnter -= ThumbMouseEnter;
            }

            Track track = Template.FindName(TrackName, this) as Track;

            if (track != null && track.Thumb != null)
            {
                thumb = track.Thumb;
                thumb.MouseEnter += ThumbMouseEnter;
            }
        }

        /// <summary>
        /// Handle releasing the mouse button when over the thumb
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            ((UIElement)e.OriginalSource).ReleaseMouseCapture();
        }

        /// <summary>
        /// Event handler for mouse entering the thumb
        /// </summary>
        private static void ThumbMouseEnter(object sender, MouseEventArgs e)
        {
            // Acts only when the pointer arrives on the thumb with the left button already down,
            // turning that into a thumb press.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Create a new mouse button event...
                MouseButtonEventArgs args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);

                // ... and set it as specified to avoid things like tracking mouse leaving when handling slider changed events
                args.RoutedEvent = MouseLeftButtonDownEvent;

                // Raise the event on the specified mouse button
                (sender as Thumb).RaiseEvent(args);
            }
        }
    }
}

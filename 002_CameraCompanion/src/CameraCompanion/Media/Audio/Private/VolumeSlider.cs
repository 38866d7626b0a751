/*
 * After each template is applied, hooks the thumb's MouseEnter event. If the left button is still
 * pressed when the pointer comes back over the thumb, a synthetic left-button-down is raised on
 * the thumb so dragging resumes. On mouse-up, mouse capture is released from the element that
 * originated the event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CameraCompanion.Media.Audio.Private
{
    /// <summary>
    /// Extended slider that allows dragging to continue after mouse cursor leaves slider. Draggabel continuation is only in one direction,
    /// thus horizontal slider.
    /// </summary>
    internal class VolumeSlider : Slider
    {
        private const string TrackName = "PART_Track";
        
        private Thumb thumb;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooks the thumb from the previous template, so re-templating doesn't leave a
            // handler on an old thumb.
            if (thumb != null)
            {
                thumb.MouseEnter -= ThumbMouseEnter;
            }

            // Only a template whose PART_Track has a thumb gets the new hook.
            if (Template.FindName(TrackName, this) is Track track && track.Thumb != null)
            {
                thumb = track.Thumb;
                
                thumb.MouseEnter += ThumbMouseEnter;
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            ((UIElement)e.OriginalSource).ReleaseMouseCapture();
        }

        private static void ThumbMouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var mouseDevice = e.MouseDevice;
                var mouseButton = MouseButton.Left;
                // Reuses the timestamp of the enter event, so the synthetic press appears to
                // happen at the moment the pointer returned.
                var mouseButtonEventArgs = new MouseButtonEventArgs(mouseDevice, e.Timestamp, mouseButton)
                {
                    RoutedEvent = MouseLeftButtonDownEvent
                };

                (sender as Thumb).RaiseEvent(mouseButtonEventArgs);
            }
        }
    }
}

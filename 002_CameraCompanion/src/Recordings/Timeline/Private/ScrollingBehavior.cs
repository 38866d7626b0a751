/*
 * Lets a binding scroll a ScrollViewer: setting VerticalOffset on the behavior calls
 * ScrollToVerticalOffset on the attached viewer.
 */
namespace CameraCompanion.Recordings.Timeline.Private {
    using System.Windows;
    using System.Windows.Controls;
    using Telvonex.UI.Mvvm;

    class ScrollingBehavior : BehaviorBase<ScrollViewer> {
        public double VerticalOffset {
            // The getter reports the viewer's actual offset, not the stored dependency value, so
            // it reflects user scrolling as well.
            get { return this.AssociatedObject.VerticalOffset; }
            set { this.SetValue(VerticalOffsetProperty, value); }
        }

        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollingBehavior), new PropertyMetadata(OnVerticalOffsetChanged));

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting the same offset again
        /// does not scroll.
        /// </summary>
        private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ScrollingBehavior behavior = (ScrollingBehavior)d;
            double newVerticalOffset = (double)e.NewValue;

            behavior.AssociatedObject.ScrollToVerticalOffset(newVerticalOffset);
        }
    }
}

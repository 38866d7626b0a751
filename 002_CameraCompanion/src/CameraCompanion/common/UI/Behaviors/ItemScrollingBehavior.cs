/*
 * Adds horizontal scrolling to a ScrollViewer that sits inside a ListBox. Two named RepeatButtons
 * step by whole items, each mouse wheel notch scrolls a tenth of the viewport, touch drags pan,
 * and stylus gestures over the buttons also step. The buttons get their commands only once the
 * horizontal scroll bar is visible, either at Loaded or on a later ScrollChanged, and
 * scrollCommandsApplied stops that wiring from repeating. The step methods compare the widths of
 * the ListBox item containers with HorizontalOffset and ViewportWidth to choose the item to bring
 * into view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Common.UI.Behaviors
{
    internal class ItemScrollingBehavior : BehaviorBase<ScrollViewer>
    {
        /// <summary>
        /// Holds the name of a RepeatButton searched for below the ScrollViewer.
        /// ApplyScrollCommands reads the value from this behavior object itself, so it has to be
        /// set on the behavior.
        /// </summary>
        public static readonly DependencyProperty LeftButtonNameProperty =
           DependencyProperty.RegisterAttached(
                "LeftButtonName", typeof(string), typeof(ItemScrollingBehavior));

        public static readonly DependencyProperty RightButtonNameProperty =
           DependencyProperty.RegisterAttached(
                "RightButtonName", typeof(string), typeof(ItemScrollingBehavior));

        /// <summary>
        /// ViewportWidth is divided by this, so one wheel notch scrolls one tenth of the visible
        /// width.
        /// </summary>
        private const double WidthScaleFactor = 10d;
        /// <summary>
        /// This is the wheel Delta of one standard notch, used to turn Delta into a count of
        /// notches.
        /// </summary>
        private const double SingleMouseWheelTickDelta = 120d;

        private ListBox listBox;
        private RepeatButton leftButton;
        private RepeatButton rightButton;
        /// <summary>
        /// Set once both buttons have commands. Later calls to ApplyScrollCommands then return at
        /// once.
        /// </summary>
        private bool scrollCommandsApplied;

        public static string GetLeftButtonName(DependencyObject target)
        {
            return (string)target.GetValue(LeftButtonNameProperty);
        }

        public static void SetLeftButtonName(DependencyObject target, string value)
        {
            target.SetValue(LeftButtonNameProperty, value);
        }

        public static string GetRightButtonName(DependencyObject target)
        {
            return (string)target.GetValue(RightButtonNameProperty);
        }

        public static void SetRightButtonName(DependencyObject target, string value)
        {
            target.SetValue(RightButtonNameProperty, value);
        }

        protected override void Initialize()
        {
            this.AssociatedObject.Loaded += this.ScrollViewerLoaded;
            this.AssociatedObject.ScrollChanged += this.ScrollViewerScrollChanged;
            this.AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
            this.AssociatedObject.StylusSystemGesture += this.OnStylusSystemGesture;
            this.AssociatedObject.ManipulationDelta += this.OnManipulationDelta;
        }

        protected override void Uninitialize()
        {
            this.AssociatedObject.Loaded -= this.ScrollViewerLoaded;
            this.AssociatedObject.ScrollChanged -= this.ScrollViewerScrollChanged;
            this.AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
            this.AssociatedObject.StylusSystemGesture -= this.OnStylusSystemGesture;
            this.AssociatedObject.ManipulationDelta -= this.OnManipulationDelta;

            this.listBox = null;
            this.leftButton = null;
            this.rightButton = null;
        }

        private void ScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            // Commands are wired here only when ApplyTemplate returns true and the horizontal bar
            // is already visible. Otherwise the ScrollChanged handler does the wiring when the bar
            // appears.
            if (this.AssociatedObject.ApplyTemplate() && this.AssociatedObject.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                this.ApplyScrollCommands();
            }
        }

        private void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Once the scroll bar is visible we can determine if we have enough items to scroll through.
            if (this.AssociatedObject.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                this.ApplyScrollCommands();
            }
        }

        /// <summary>
        /// Looks up the parent ListBox and both named buttons on every call until all three are
        /// found. If any is missing, the flag stays false and the next event with a visible bar
        /// tries again.
        /// </summary>
        private void ApplyScrollCommands()
        {
            if (this.scrollCommandsApplied)
            {
                return;
            }

            this.listBox = this.AssociatedObject.TryFindParent<ListBox>();

            var leftButtonName = GetLeftButtonName(this);
            this.leftButton = this.AssociatedObject.TryFindChild<RepeatButton>(leftButtonName);

            var rightButtonName = GetRightButtonName(this);
            this.rightButton = this.AssociatedObject.TryFindChild<RepeatButton>(rightButtonName);

            if (this.listBox == null || this.leftButton == null || this.rightButton == null)
            {
                return;
            }

            // These commands replace any Command the buttons already had, and a RepeatButton keeps
            // firing them while it is held down.
            this.leftButton.Command = new RelayCommand(this.ScrollLeft);
            this.rightButton.Command = new RelayCommand(this.ScrollRight);
            this.scrollCommandsApplied = true;
        }

        /// <summary>
        /// Brings the leftmost partly hidden item into view. When none qualifies, it jumps to the
        /// left end.
        /// </summary>
        private void ScrollLeft()
        {
            if (!this.listBox.HasItems)
            {
                return;
            }

            var item = this.GetFirstInvisibleItem(this.listBox);
            if (item != null)
            {
                item.BringIntoView();
                return;
            }

            this.AssociatedObject.ScrollToLeftEnd();
        }

        /// <summary>
        /// Mirrors ScrollLeft: it brings a hidden item on the right into view, or goes to the right
        /// end.
        /// </summary>
        private void ScrollRight()
        {
            if (!this.listBox.HasItems)
            {
                return;
            }

            var item = this.GetLastInvisibleItem(this.listBox);
            if (item != null)
            {
                item.BringIntoView();
                return;
            }

            this.AssociatedObject.ScrollToRightEnd();
        }

        /// <summary>
        /// Subtracts each container's width from HorizontalOffset and returns the first item where
        /// the remainder drops below half that item's width. Example with offset 150 and items 100
        /// wide: after item 1 the remainder is 50, which is not below 50, and after item 2 it is
        /// -50, so item 2 (spanning 100 to 200) is returned.
        /// </summary>
        private FrameworkElement GetFirstInvisibleItem(ListBox listBoxParameter)
        {
            var horizontalOffsetCountdown = this.AssociatedObject.HorizontalOffset;
            foreach (var item in listBoxParameter.Items)
            {
                var listBoxItem = (ListBoxItem)listBoxParameter.ItemContainerGenerator.ContainerFromItem(item);

                horizontalOffsetCountdown -= listBoxItem.ActualWidth;
                if (horizontalOffsetCountdown < listBoxItem.ActualWidth / 2)
                {
                    // An offset below 1 means the view is at the left edge, so null is returned
                    // and ScrollLeft scrolls to the left end.
                    return this.AssociatedObject.HorizontalOffset < 1 ? null : listBoxItem;
                }
            }

            return null;
        }

        /// <summary>
        /// The running sum starts at minus the offset, so after adding an item it equals that
        /// item's right edge measured from the viewport's left edge. The first item whose edge
        /// passes the viewport by more than half its width is returned. Example with offset 0,
        /// viewport 250 and items 100 wide: the sums are 100, 200, 300 (not above 300) and then
        /// 400, so item 4 is returned.
        /// </summary>
        private FrameworkElement GetLastInvisibleItem(ListBox listBoxParameter)
        {
            var viewportWidth = this.AssociatedObject.ViewportWidth;
            var allowedViewportWidth = -this.AssociatedObject.HorizontalOffset;
            foreach (var item in listBoxParameter.Items)
            {
                var listBoxItem = (ListBoxItem)listBoxParameter.ItemContainerGenerator.ContainerFromItem(item);
                allowedViewportWidth += listBoxItem.ActualWidth;
                if (allowedViewportWidth > viewportWidth + (listBoxItem.ActualWidth / 2))
                {
                    return listBoxItem;
                }
            }

            return null;
        }

        private static void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            // Example: a viewport of 600 and a Delta of 120 give 600 / 10 * 1 = 60 pixels to the
            // right, while a Delta of -240 gives -120.
            var delta = scrollViewer.ViewportWidth / WidthScaleFactor * (e.Delta / SingleMouseWheelTickDelta);
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + delta);
            // Marking the event handled stops other wheel handlers from also scrolling the list.
            e.Handled = true;
        }

        private void OnStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            // These coordinate checks are somewhat hacky but there are constraints in the stylus API that make this particularly
            // tricky.
            if (this.leftButton != null)
            {
                // The position is measured relative to the left button, so any x up to its width
                // counts, including points left of it. The left button is checked first and wins.
                var xPosition = e.GetPosition(this.leftButton).X;
                if (xPosition <= this.leftButton.ActualWidth)
                {
                    this.ScrollLeft();
                    e.Handled = true;
                    return;
                }
            }

            if (this.rightButton == null)
            {
                return;
            }

            {
                var xPosition = e.GetPosition(this.rightButton).X;
                // Any point at or to the right of the right button's left edge counts as a hit on
                // it.
                if (xPosition >= 0)
                {
                    this.ScrollRight();
                    e.Handled = true;
                }
            }
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            // Subtracting Translation.X makes the content follow the finger: dragging right by 30
            // lowers the offset by 30.
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - e.DeltaManipulation.Translation.X);
        }
    }
}

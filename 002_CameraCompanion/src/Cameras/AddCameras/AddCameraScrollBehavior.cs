/*
 * A WPF behavior on a ListBox that handles mouse-wheel input before the list's children see it.
 * When the list's ScrollViewer is already past a fixed offset, it runs the bound close command for
 * the details popup. When the wheel turns over a text box's inner text view, it scrolls the list
 * itself and marks the event handled, so the text box does not keep the wheel input.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Behavior for scrolling the device technical details when hovering over specified textbox.
    /// </summary>
    internal class AddCameraScrollBehavior : Behavior<ListBox>
    {
        /// <summary>
        /// The inner text view is recognised by its runtime type name, not by a type reference, so
        /// a renamed type would stop matching.
        /// </summary>
        private const string TextBoxViewName = "TextBoxView";
        /// <summary>
        /// The threshold is in the ScrollViewer's VerticalOffset units, which are pixels or items
        /// depending on how the list scrolls.
        /// </summary>
        private const int ScrollLimit = 50;

        /// <summary>
        /// The command needed to close the "Details" popup.
        /// </summary>
        public ICommand ClosePopupCommand
        {
            get { return (ICommand)GetValue(ClosePopupCommandProperty); }
            set { SetValue(ClosePopupCommandProperty, value); }
        }

        /// <summary>
        /// The ClosePopupCommand property of this behavior.
        /// </summary>
        public static readonly DependencyProperty ClosePopupCommandProperty =
            DependencyProperty.RegisterAttached(
                "ClosePopupCommand",
                typeof(ICommand),
                typeof(AddCameraScrollBehavior));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += OnMouseScroll;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseWheel -= OnMouseScroll;
        }

        private void OnMouseScroll(object sender, MouseWheelEventArgs e)
        {
            // Only the ListBox's first visual child is checked; when its template does not put a
            // ScrollViewer there, the handler does nothing.
            var scrollViewer = VisualTreeHelper.GetChild(AssociatedObject, 0) as ScrollViewer;
            if (scrollViewer == null) return;

            // This check uses the offset from scrolling that has already happened, before this
            // wheel event is applied; for example, an offset of 60 exceeds 50 and closes the
            // popup, provided the command allows it.
            if (scrollViewer.VerticalOffset > ScrollLimit && ClosePopupCommand != null && ClosePopupCommand.CanExecute(null))
            {
                ClosePopupCommand.Execute(null);
            }

            if (!e.Handled && e.OriginalSource.GetType().Name == TextBoxViewName)
            {
                // The wheel delta is applied directly as an offset change: with offset 200 and a
                // downward delta of -120, the new offset is 320. Marking the event handled stops
                // the text box from taking it.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }
    }
}

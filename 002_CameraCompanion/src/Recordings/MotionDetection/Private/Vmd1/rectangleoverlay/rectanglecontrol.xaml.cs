/*
 * Code-behind for a rectangle on a canvas that the user can drag with the mouse and that carries a
 * resize adorner. Loading attaches the adorner and starts mirroring the control's visibility onto
 * it, and unloading stops the mirroring. A mouse press on the inner window captures the mouse.
 * Each move while captured shifts the control by the pointer's change relative to the parent, and
 * releasing the button ends capture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay
{
    /// <summary>
    /// Interaction logic for RectangleControl.xaml
    /// </summary>
    internal partial class RectangleControl : UserControl
    {
        private Point mouseDownPoint;
        private Adorner adorner;

        public RectangleControl()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            var adornerLayer = AdornerLayer.GetAdornerLayer(this);
            // FindResource throws if no resource with this key is reachable from this control.
            var adornerTemplate = (ControlTemplate)FindResource("AdornerTemplate");

            adorner = new ResizeAdorner(this, adornerTemplate);

            adornerLayer.Add(adorner);

            // The adorner is drawn in a separate layer and does not follow the control's
            // visibility by itself. This handler hides it whenever the control is not visible.
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnUnloaded(object sender, EventArgs e)
        {
            IsVisibleChanged -= OnIsVisibleChanged;
        }

        private void OnMouseDownOnIncludeWindow(object sender, MouseButtonEventArgs e)
        {
            // Positions are measured against the parent, not this control, so deltas stay
            // consistent while the control itself moves.
            mouseDownPoint = e.GetPosition((UIElement)Parent);

            MotionDetectionWindow.CaptureMouse();

            // Marked handled so the press does not bubble further up the tree.
            e.Handled = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (MotionDetectionWindow.IsMouseCaptured)
            {
                var newMouseDownPoint = e.GetPosition((UIElement)Parent);
                MoveWindow(newMouseDownPoint);
                // Storing the new point means each move applies only the change since the previous
                // event, not since the press.
                mouseDownPoint = newMouseDownPoint;
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();

            e.Handled = true;
        }

        private void MoveWindow(Point newMouseDownPoint)
        {
            var xDelta = newMouseDownPoint.X - mouseDownPoint.X;
            var yDelta = newMouseDownPoint.Y - mouseDownPoint.Y;
            var currentLeft = Canvas.GetLeft(this);
            var currentTop = Canvas.GetTop(this);
            var maxWidth = ((FrameworkElement)Parent).ActualWidth;
            var maxHeight = ((FrameworkElement)Parent).ActualHeight;
            // Clamps so the control stays inside its parent. A 100-wide control in a 400-wide
            // parent can have a left from 0 to 300, so a drag to 350 stops at 300 and a drag to
            // -20 stops at 0.
            Canvas.SetLeft(this, RectangleMath.GetValueWithinRange(currentLeft + xDelta, maxWidth - ActualWidth));
            Canvas.SetTop(this, RectangleMath.GetValueWithinRange(currentTop + yDelta, maxHeight - ActualHeight));
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            adorner.Visibility = IsVisible ? Visibility.Visible : Visibility.Hidden;
        }
    }
}

/*
 * Lets the user drag this rectangle inside its parent canvas while keeping it within the parent's
 * bounds, and shows a resize adorner alongside it. On load it builds a ResizeAdorner from the
 * "AdornerTemplate" resource, adds it to the adorner layer and starts following IsVisibleChanged;
 * unload stops following. Mouse down on motionDetectionWindow records the start point and captures
 * the mouse, each captured move shifts the control by the distance since the last point, and mouse
 * up releases the capture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace CameraCompanion.Components.MotionDetection.Vmd.RectangleOverlay
{
    public partial class RectangleControl
    {
        /// <summary>
        /// Last pointer position in the parent's coordinates; each move measures its distance from
        /// here.
        /// </summary>
        private Point mouseDownPoint;
        private Adorner adorner;

        public RectangleControl()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            var adornerLayer = AdornerLayer.GetAdornerLayer(this);
            var adornerTemplate = (ControlTemplate)FindResource("AdornerTemplate");
            adorner = new ResizeAdorner(this, adornerTemplate);
            adornerLayer.Add(adorner);
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnUnloaded(object sender, EventArgs e)
        {
            IsVisibleChanged -= OnIsVisibleChanged;
        }

        private void OnMouseDownOnIncludeWindow(object sender, MouseButtonEventArgs e)
        {
            // Measured against the parent because this control moves during the drag, so positions
            // relative to itself would not show how far the pointer travelled.
            mouseDownPoint = e.GetPosition((UIElement)Parent);
            // Capture keeps move events arriving even when the pointer leaves the rectangle faster
            // than it follows.
            motionDetectionWindow.CaptureMouse();
            e.Handled = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (motionDetectionWindow.IsMouseCaptured)
            {
                var newMouseDownPoint = e.GetPosition((UIElement)Parent);
                MoveWindow(newMouseDownPoint);
                // Storing the new point makes the next move count only fresh movement: from
                // (10,10) to (15,12) shifts by (5,2), and a later (16,12) adds just (1,0).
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
            var distanceMovedX = newMouseDownPoint.X - mouseDownPoint.X;
            var distanceMovedY = newMouseDownPoint.Y - mouseDownPoint.Y;

            double left = Canvas.GetLeft(this);
            double top = Canvas.GetTop(this);
            var parentElement = (FrameworkElement)Parent;
            var parentWidth = parentElement.ActualWidth;
            var parentHeight = parentElement.ActualHeight;

            // Left is kept between 0 and parent width minus own width: with a 400-wide parent and
            // 100-wide control, 290 plus a 20 move gives 310, clamped to 300.
            Canvas.SetLeft(this, RectangleMath.GetValueWithinRange(left + distanceMovedX, parentWidth - ActualWidth));
            Canvas.SetTop(this, RectangleMath.GetValueWithinRange(top + distanceMovedY, parentHeight - ActualHeight));
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The adorner sits in a separate layer, so it is collapsed here to hide along with the
            // control.
            adorner.Visibility = IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

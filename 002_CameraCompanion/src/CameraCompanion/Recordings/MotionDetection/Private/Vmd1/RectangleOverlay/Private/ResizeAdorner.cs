/*
 * Draws four corner thumbs over an element and resizes the element on a Canvas when a thumb is
 * dragged. The constructor builds the thumbs into a visual collection, and the WPF visual-tree
 * overrides read from that collection. ArrangeOverride places each thumb on a corner of the
 * element. Each drag handler first turns an auto Width or Height into a fixed number. It then
 * reads the Canvas.Left/Top position and moves the dragged edges, so the opposite corner stays
 * where it was and neither side gets smaller than ThumbSize.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private
{
    internal class ResizeAdorner : Adorner
    {
        /// <summary>
        /// The thumb side length, which is also the smallest width or height a drag can leave.
        /// </summary>
        private const double ThumbSize = 15;

        private readonly Thumb topLeft;
        private readonly Thumb topRight;
        private readonly Thumb bottomLeft;
        private readonly Thumb bottomRight;

        private readonly VisualCollection visualChildren;

        public ResizeAdorner(UIElement adornedElement, ControlTemplate template) : base(adornedElement)
        {
            // This must be created before the thumbs are built, because BuildAdornerCorner adds
            // each thumb to it. The order they are added sets their visual child index.
            visualChildren = new VisualCollection(this);

            BuildAdornerCorner(ref topLeft, Cursors.SizeNWSE, template);
            BuildAdornerCorner(ref topRight, Cursors.SizeNESW, template);
            BuildAdornerCorner(ref bottomLeft, Cursors.SizeNESW, template);
            BuildAdornerCorner(ref bottomRight, Cursors.SizeNWSE, template);

            bottomLeft.DragDelta += HandleBottomLeft;
            bottomRight.DragDelta += HandleBottomRight;
            topLeft.DragDelta += HandleTopLeft;
            topRight.DragDelta += HandleTopRight;
        }

        protected override int VisualChildrenCount => visualChildren.Count;

        protected override Visual GetVisualChild(int index) => visualChildren[index];

        protected override Size ArrangeOverride(Size finalSize)
        {
            double desiredWidth = ((FrameworkElement) AdornedElement).ActualWidth;
            double desiredHeight = ((FrameworkElement) AdornedElement).ActualHeight;

            // Each thumb's rect is centred on a corner of the adorned element, offset by half of
            // the adorner's own actual size. For example, with the element 100 wide and
            // ActualWidth 15, the top-right rect starts at x = 92.5.
            topLeft.Arrange(new Rect(-ActualWidth / 2, -ActualHeight / 2, ActualWidth, ActualHeight));
            topRight.Arrange(new Rect(desiredWidth - ActualWidth / 2, -ActualHeight / 2, ActualWidth, ActualHeight));
            bottomLeft.Arrange(new Rect(-ActualWidth / 2, desiredHeight - ActualHeight / 2, ActualWidth, ActualHeight));
            bottomRight.Arrange(new Rect(desiredWidth - ActualWidth / 2, desiredHeight - ActualHeight / 2, ActualWidth,
                ActualHeight));

            return finalSize;
        }

        /// <summary>
        /// The handlers assume Canvas.Left and Canvas.Top are set on the element. Otherwise the
        /// position reads as NaN and the sums that follow become NaN.
        /// </summary>
        private void HandleTopLeft(object sender, DragDeltaEventArgs args)
        {
            var designer = (FrameworkElement) AdornedElement;
            EnforceSize(designer);

            var position = new Point(Canvas.GetLeft(designer), Canvas.GetTop(designer));

            // The bound passed is the right edge minus ThumbSize. Example: left 10, width 50, drag
            // +5 gives a candidate of 15 against a bound of 45. Width then becomes 50 + (10 - 15)
            // = 45, so the right edge stays at 60.
            double newLeft = RectangleMath.GetValueWithinRange(position.X + args.HorizontalChange,
                position.X + designer.Width - ThumbSize);
            double newTop = RectangleMath.GetValueWithinRange(position.Y + args.VerticalChange,
                position.Y + designer.Height - ThumbSize);

            var newPosition = new Point(newLeft, newTop);

            Canvas.SetLeft(designer, newPosition.X);
            Canvas.SetTop(designer, newPosition.Y);
            // Width grows by exactly as much as the left edge moved left, so the right edge stays
            // still.
            designer.Width = System.Math.Max(designer.Width + (position.X - newPosition.X), ThumbSize);
            designer.Height = System.Math.Max(designer.Height + (position.Y - newPosition.Y), ThumbSize);
        }

        private void HandleBottomRight(object sender, DragDeltaEventArgs args)
        {
            var designer = (FrameworkElement) AdornedElement;
            EnforceSize(designer);

            var position = new Point(Canvas.GetLeft(designer), Canvas.GetTop(designer));

            // The bound MaxWidth - left is measured from the canvas origin, so MaxWidth caps the
            // right edge's position, not only the width. Example: MaxWidth 200 and left 150 give a
            // bound of 50.
            double maxWidth = RectangleMath.GetValueWithinRange(designer.Width + args.HorizontalChange,
                (designer.MaxWidth - position.X));

            double maxHeight = RectangleMath.GetValueWithinRange(designer.Height + args.VerticalChange,
                designer.MaxHeight - position.Y);

            designer.Height = System.Math.Max(maxHeight, ThumbSize);
            designer.Width = System.Math.Max(maxWidth, ThumbSize);
        }

        private void HandleTopRight(object sender, DragDeltaEventArgs args)
        {
            var designer = (FrameworkElement) AdornedElement;
            EnforceSize(designer);

            var position = new Point(Canvas.GetLeft(designer), Canvas.GetTop(designer));

            // The top moves while the bottom edge stays fixed. The bound stops the top coming
            // closer than ThumbSize to the bottom edge.
            double top = RectangleMath.GetValueWithinRange(position.Y + args.VerticalChange,
                position.Y + designer.Height - ThumbSize);

            Canvas.SetTop(designer, top);

            double maxWidth = RectangleMath.GetValueWithinRange(designer.Width + args.HorizontalChange,
                (designer.MaxWidth - position.X));

            // Height is adjusted by how far the top moved, after Canvas.SetTop has already been
            // applied.
            designer.Height = System.Math.Max(designer.Height + (position.Y - top), ThumbSize);
            designer.Width = System.Math.Max(maxWidth, ThumbSize);
        }

        private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
        {
            var designer = (FrameworkElement) AdornedElement;
            EnforceSize(designer);

            var position = new Point(Canvas.GetLeft(designer), Canvas.GetTop(designer));

            // This mirrors the top-right case: the left edge moves, the right edge stays fixed,
            // and the height follows the vertical drag.
            double left = RectangleMath.GetValueWithinRange(position.X + args.HorizontalChange,
                position.X + designer.Width - ThumbSize);

            Canvas.SetLeft(designer, left);

            double maxHeight = RectangleMath.GetValueWithinRange(designer.Height + args.VerticalChange,
                designer.MaxHeight - position.Y);

            designer.Height = System.Math.Max(maxHeight, ThumbSize);
            designer.Width = System.Math.Max(designer.Width + (position.X - left), ThumbSize);
        }

        /// <summary>
        /// Because the thumb is passed by ref, the constructor can assign the readonly fields here.
        /// A thumb that already exists is left alone and is not added a second time.
        /// </summary>
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor,
            ControlTemplate template)
        {
            if (cornerThumb != null) return;

            cornerThumb = new Thumb
            {
                Cursor = customizedCursor,
                Height = ThumbSize,
                Template = template,
                Width = ThumbSize
            };

            visualChildren.Add(cornerThumb);
        }

        /// <summary>
        /// A Width or Height of NaN means auto sizing. double.Equals treats NaN as equal to NaN,
        /// while == would not. Putting DesiredSize in its place gives the drag handlers a real
        /// number to add to.
        /// </summary>
        private static void EnforceSize(FrameworkElement adornedElement)
        {
            if (adornedElement.Width.Equals(double.NaN))
                adornedElement.Width = adornedElement.DesiredSize.Width;
            if (adornedElement.Height.Equals(double.NaN))
                adornedElement.Height = adornedElement.DesiredSize.Height;
        }
    }
}

/*
 * Lets the user reorder a ListBox by dragging its items. A left press records the item under the
 * pointer and the start position. Once the pointer moves past the system drag distance,
 * PreviewMouseMove starts DragDrop.DoDragDrop with a private data format. While the drag runs, the
 * drag events call DecideDropTarget to compute insertionIndex and the target item, and draw two
 * adorners: a faded copy of the dragged item and a line with arrowheads at the insertion point.
 * PreviewDrop removes the item from the ItemsSource IList, inserts it at insertionIndex and sets
 * ItemDropped. The handlers share state only through the instance fields.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telvonex.UI.Mvvm;
using Telvonex.Core.Logging;
// using CameraCompanion.UIResources.Extensions;
// using Telvonex.Core.Diagnostics;
using Window = System.Windows.Window;
namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// Behavior that lets the user reorder the items of a ListBox by drag and drop.
    /// Clicks within text boxes and thumbs do not start a drag.
    /// </summary>
    public class SortByDragAndDropBehavior : BehaviorBase<ListBox>
    {
        #region Private Fields

        /// <summary>
        /// Only ever set to true by PreviewDrop, after an item has been moved, so bindings can
        /// react to a completed reorder.
        /// </summary>
        public static readonly DependencyProperty ItemDroppedProperty =
            DependencyProperty.Register("ItemDropped", typeof (bool), typeof (SortByDragAndDropBehavior));

        /// <summary>
        /// Compared against the full type name of the clicked element instead of by type, so
        /// presses inside a text box's text area do not start a drag.
        /// </summary>
        private const string TextBoxViewTypeName = "System.Windows.Controls.TextBoxView";
        private const double DragAdornerOpacity = 0.5;

        /// <summary>
        /// A named format for this behavior alone, so drag events carrying other data give null
        /// from GetData and are ignored.
        /// </summary>
        private readonly DataFormat format = DataFormats.GetDataFormat("DragDropItemsControl");

        /// <summary>
        /// initialMousePosition is in window coordinates; initialMouseOffset is how far the press
        /// point lies from the list's top-left corner.
        /// </summary>
        private Point initialMousePosition;
        private Vector initialMouseOffset;
        /// <summary>
        /// Non-null only between a press on an item and the release or the end of the drag; this is
        /// what arms PreviewMouseMove.
        /// </summary>
        private object draggedData;

        private InsertionAdorner insertionAdorner;
        private Window topWindow;

        private ListBoxItem draggedListItem;
        private ListBoxItem targetListItem;

        /// <summary>
        /// insertionIndex is where the item will be inserted, as DecideDropTarget left it;
        /// isInFirstHalf tells whether the pointer is above the middle of the target item.
        /// </summary>
        private int insertionIndex;
        private bool isInFirstHalf;

        private DragAdorner dragAdorner;

        #endregion //Private Fields

        #region Public Properties

        public bool ItemDropped
        {
            get { return (bool)GetValue(ItemDroppedProperty); }
            set { SetValue(ItemDroppedProperty, value); }
        }

        #endregion //Public Properties

        #region Protected Overrides

        protected override void Initialize()
        {
            AssociatedObject.AllowDrop = true;
            AssociatedObject.PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += PreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp += PreviewMouseLeftButtonUp;
            AssociatedObject.PreviewDragEnter += PreviewDragEnter;
            AssociatedObject.PreviewDragOver += PreviewDragOver;
            AssociatedObject.PreviewDragLeave += PreviewDragLeave;
            AssociatedObject.PreviewDrop += PreviewDrop;
        }
        
        /// <summary>
        /// Takes off exactly the handlers that Initialize added, and turns AllowDrop off again.
        /// </summary>
        protected override void Uninitialize()
        {
            AssociatedObject.AllowDrop = false;

            AssociatedObject.PreviewMouseLeftButtonDown -= PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove -= PreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp -= PreviewMouseLeftButtonUp;
            AssociatedObject.PreviewDrop -= PreviewDrop;
            AssociatedObject.PreviewDragEnter -= PreviewDragEnter;
            AssociatedObject.PreviewDragOver -= PreviewDragOver;
            AssociatedObject.PreviewDragLeave -= PreviewDragLeave;
        }
        #endregion //Protected Overrides

        #region Event Handlers

        private void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // we don't want double clicks to give us problems
            if (e.ClickCount != 1)
            {
                return;
            }

            // we don't want clicks in the TexBox to engage a drag :
            Visual visual = e.OriginalSource as Visual;            
            // The window and start position are recorded on every single press, even excluded
            // ones, because the movement test and adorner placement measure from them.
            topWindow = Window.GetWindow(AssociatedObject);
            initialMousePosition = e.GetPosition(topWindow);
            
            if (visual == null || ShouldExclude(visual))
            {
                return;
            }
            
            // ContainerFromElement maps the clicked visual to its ListBoxItem; a press on empty
            // list space gives null, and no drag data is set.
            draggedListItem = AssociatedObject.ContainerFromElement(visual) as ListBoxItem;

            if (draggedListItem != null)
            {
                draggedData = draggedListItem.DataContext;
            }
        }

        private static bool ShouldExclude(DependencyObject visual)
        {
            // we don't want clicks in the TexBox or ScrollBar to engage a drag
            if (visual.GetType().FullName.Equals(TextBoxViewTypeName))
            {
                return true;
            }

            // we don't want thumb dragging either, denotes this as thumb.
            DependencyObject excluded = visual.TryFindParent<Control>();

            if (excluded is Thumb)
            {
                return true;
            }

            return false;
        }

        private void PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (draggedData == null)
            {
                return;
            }

            if (IsMovementBigEnough(initialMousePosition, e.GetPosition(topWindow)))
            {
                // Example: a press at window Y 150 on a list whose top is at window Y 100 gives an
                // offset Y of 50. CreateOrUpdateDraggedAdorner uses this to keep the faded copy
                // lined up with the pointer.
                initialMouseOffset = initialMousePosition - AssociatedObject.TranslatePoint(new Point(0, 0), topWindow);

                var dragData = new DataObject(format.Name, draggedData);
                // DoDragDrop runs until the drag is dropped or cancelled. The cleanup below
                // therefore runs once per drag, removing the faded copy even after a cancelled
                // drag.
                DragDrop.DoDragDrop((DependencyObject)sender, dragData, DragDropEffects.Move);

                RemoveDraggedAdorner();
                draggedData = null;
            }
        }

        private void PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            draggedData = null;
        }

        private void PreviewDragEnter(object sender, DragEventArgs e)
        {
            object data = e.Data.GetData(format.Name);
            // The target is worked out before any adorner is drawn, because CreateInsertionAdorner
            // needs targetListItem and isInFirstHalf.
            DecideDropTarget(e);

            if (data != null)
            {
                CreateOrUpdateDraggedAdorner(e.GetPosition(topWindow));
                CreateInsertionAdorner();
            }

            // Makes the faded copy visible again after PreviewDragLeave collapsed it.
            if (dragAdorner != null)
            {
                dragAdorner.Visibility = Visibility.Visible;
            }

            // Marked handled so the ListBox does no drag handling of its own.
            e.Handled = true;
        }

        private void PreviewDragOver(object sender, DragEventArgs e)
        {
            object data = e.Data.GetData(format.Name);            
            DecideDropTarget(e);

            if (data != null)
            {
                CreateOrUpdateDraggedAdorner(e.GetPosition(topWindow));
                // The insertion adorner is only redrawn, not rebuilt, as the pointer moves over
                // the list.
                UpdateInsertionAdornerPosition();
            }
            e.Handled = true;
        }

        private void PreviewDragLeave(object sender, DragEventArgs e)
        {
            object data = e.Data.GetData(format.Name);

            // The insertion marker is removed when the pointer leaves. The faded copy is only
            // hidden, so it can reappear on the next enter.
            if (data != null)
            {
                RemoveInsertionAdorner();
            }

            if (dragAdorner != null)
            {
                dragAdorner.Visibility = Visibility.Collapsed;
            }
            e.Handled = true;            
        }

        private void PreviewDrop(object sender, DragEventArgs e)
        {
            object data = e.Data.GetData(format.Name);
            int movedFromItemIndex = -1;

            if (data != null)
            {
                // The item is only taken out of the list when the drag allows a Move.
                if ((e.Effects & DragDropEffects.Move) != 0)
                {
                    movedFromItemIndex = RemoveItem(data);
                }

                //Correct the insertion if we are moving the Item down the list
                if (movedFromItemIndex != -1 && movedFromItemIndex < insertionIndex)
                {
                    insertionIndex--;
                }

                Log.Info("ControlEvent- User is reordering cameras. Moved camera at position {0} to position {1}", movedFromItemIndex, insertionIndex);

                InsertItem(data);
                // Selects the moved item so it stays highlighted at its new place.
                AssociatedObject.SelectedItem = data;
                
                RemoveDraggedAdorner();
                RemoveInsertionAdorner();

                ItemDropped = true;
            }
            e.Handled = true;
        }

        #endregion // Event Handlers

        #region Item Add/Remove

        private int RemoveItem(object itemToRemove)
        {
            // The index comes from the ListBox's Items view but is used on the ItemsSource list,
            // so both must list items in the same order. Returns -1 when the item is not found;
            // nothing is then removed, and PreviewDrop does not adjust the insertion index.
            int retVal = AssociatedObject.Items.IndexOf(itemToRemove);
            IList list = AssociatedObject.ItemsSource as IList;

            if (itemToRemove != null && list != null && retVal != -1)
            {
                list.RemoveAt(retVal);
            }

            return retVal;
        }

        private void InsertItem(object itemToInsert)
        {
            // Uses the insertionIndex field set during the drag. If ItemsSource is not an IList,
            // nothing is inserted.
            IList list = AssociatedObject.ItemsSource as IList;

            if (itemToInsert != null && list != null)
            {
                list.Insert(insertionIndex, itemToInsert);
            }
        }

        private void DecideDropTarget(DragEventArgs e)
        {
            int itemCount = AssociatedObject.Items.Count;

            //Determines the targetListItem and insertionIndex depending on the DragEventArgs
            if (itemCount > 0)
            {
                // Finds the ListBoxItem under the pointer; this is null over gaps or empty space
                // in the list.
                targetListItem = AssociatedObject.ContainerFromElement(e.OriginalSource as DependencyObject) as ListBoxItem;
                if (targetListItem != null)
                {
                    Point pos = e.GetPosition(targetListItem);
                    insertionIndex = AssociatedObject.ItemContainerGenerator.IndexFromContainer(targetListItem);

                    isInFirstHalf = IsInFirstHalf(targetListItem, pos);

                    // Example: a pointer at Y 30 over an item of height 40 at index 2 is in the
                    // lower half, so the item goes after it, at index 3.
                    if (!isInFirstHalf)
                    {
                        insertionIndex++;
                    }
                }
                else
                {
                    // Off any item, a previous index of 0 keeps the marker at the top. Any other
                    // value puts the item at the end of the list, with insertionIndex equal to the
                    // item count.
                    if (insertionIndex == 0)
                    {
                        targetListItem = AssociatedObject.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                        isInFirstHalf = true;
                    }
                    else
                    {
                        targetListItem = AssociatedObject.ItemContainerGenerator.ContainerFromIndex(itemCount - 1) as ListBoxItem;
                        isInFirstHalf = false;
                        insertionIndex = itemCount;
                    }
                }
            }
            else
            {
                // In an empty list the only place to insert is index 0, with no item to mark.
                targetListItem = null;
                insertionIndex = 0;
            }
        }

        #endregion //Item Add/Remove

        #region Adorners and Helpers

        #region Dragged Adorner Creation

        /// <summary>
        /// updates the existing adorner (creates if necessary), during drag/dragover, we need to know where to draw the 'dragAdorner'
        /// </summary>
        private void CreateOrUpdateDraggedAdorner(Point currentPosition)
        {
            // No faded copy is drawn unless a press in this list recorded a dragged item.
            if (draggedListItem == null)
            {
                return;
            }

            if (dragAdorner == null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(AssociatedObject);
                // A VisualBrush paints a live image of the dragged item, drawn at half opacity so
                // the list stays visible beneath it.
                var brush = new VisualBrush(draggedListItem)
                    {
                        Opacity = DragAdornerOpacity
                    };

                dragAdorner = new DragAdorner(AssociatedObject, draggedListItem.RenderSize, brush);
                layer.Add(dragAdorner);
            }

            // X stays at the item's own left edge, so the copy moves only up and down. Y is the
            // pointer's height relative to the list, using the recorded offset: for a pointer now
            // at window Y 180, that is 180 - 150 + 50 = 80.
            Point relative = draggedListItem.TranslatePoint(new Point(0, 0), AssociatedObject);
            dragAdorner.SetOffsets(relative.X, currentPosition.Y - initialMousePosition.Y + initialMouseOffset.Y);
        }

        /// <summary>
        /// Clean up, removes the 'dragAdorner'
        /// </summary>
        private void RemoveDraggedAdorner()
        {
            if (dragAdorner != null)
            {
                // The reference is cleared even when no adorner layer is found, so the next drag
                // builds a new copy.
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(AssociatedObject);
                if (layer != null)
                {
                    layer.Remove(dragAdorner);
                }

                dragAdorner = null;
            }
        }

        #endregion //Dragged Adorner Creation

        #region Insertion Adorner Creation

        /// <summary>
        /// Creates the insertion adorner for the target ListBoxItem
        /// </summary>
        private void CreateInsertionAdorner()
        {
            if (targetListItem != null)
            {
                // The marker is attached to the target item's own adorner layer, above or below it
                // depending on isInFirstHalf.
                insertionAdorner = new InsertionAdorner(isInFirstHalf, targetListItem);

                AdornerLayer layer = AdornerLayer.GetAdornerLayer(targetListItem);
                layer.Add(insertionAdorner);
            }
        }

        /// <summary>
        /// Since this is the same insertion adorner (potentially, we just need to Invalidate it)
        /// </summary>
        /// <seealso cref="http://msdn.microsoft.com/en-us/library/system.windows.uielement.invalidatevisual.aspx"/>
        private void UpdateInsertionAdornerPosition()
        {
            if (insertionAdorner != null)
            {
                // Redrawing is enough because the marker only switches between the top and bottom
                // edge of the same item.
                insertionAdorner.IsDrawnAboveItem = isInFirstHalf;
                insertionAdorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// Cleans up, removes the insertion adorner because the DragOver has ended
        /// </summary>
        private void RemoveInsertionAdorner()
        {
            if ((insertionAdorner != null) && (targetListItem != null))
            {
                // The same item's layer is looked up again because the marker was added there. The
                // reference is only cleared when that layer is found.
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(targetListItem);

                if (layer != null)
                {
                    layer.Remove(insertionAdorner);
                    insertionAdorner = null;
                }
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Helper to determine the ZoneOfTargetItem
        /// </summary>
        private static bool IsInFirstHalf(ListBoxItem listItem, Point mousePoint)
        {
            // Example: for an item 40 high, a pointer at Y 19 is in the first half and at Y 20 is
            // not.
            return mousePoint.Y < (listItem.ActualHeight / 2);
        }

        /// <summary>
        /// Helper to determine that the user has moved the item enough to cause a DragDrop Action
        /// </summary>
        /// <returns>true if the user has moved sufficiently to cause a DragDrop</returns>
        private static bool IsMovementBigEnough(Point initialMousePoint, Point mousePoint)
        {
            // Movement on either axis that reaches the system minimum drag distance is enough to
            // start a drag.
            return (Math.Abs(mousePoint.X - initialMousePoint.X) >= SystemParameters.MinimumHorizontalDragDistance) ||
                   (Math.Abs(mousePoint.Y - initialMousePoint.Y) >= SystemParameters.MinimumVerticalDragDistance);
        }
        #endregion
        #endregion //Adorners and Helpers

        #region Private Classes

        /// <summary>
        /// Inserted as an Adorner of the DragDropItemsControl target element
        /// </summary>
        private class DragAdorner : Adorner
        {
            private readonly Rectangle child;
            private double offsetLeft;
            private double offsetTop;

            /// <summary>
            /// The constructor.
            /// </summary>
            public DragAdorner(UIElement adornedElement, Size size, Brush brush)
                : base(adornedElement) {
                // The rectangle is not hit-test visible, so drop events still reach the list items
                // underneath it.
                child = new Rectangle {
                    Fill = brush,
                    Width = size.Width,
                    Height = size.Height,
                    IsHitTestVisible = false
                };
            }

            //http://msdn.microsoft.com/en-GB/library/system.windows.media.visual.visualchildrencount(v=vs.110).aspx
            protected override int VisualChildrenCount { get { return 1; } }

            public override GeneralTransform GetDesiredTransform(GeneralTransform transform) {
                GeneralTransformGroup result = new GeneralTransformGroup();
                // Adds a translation by the stored offsets to the layer's usual transform; this is
                // how SetOffsets moves the copy.
                result.Children.Add(base.GetDesiredTransform(transform));
                result.Children.Add(new TranslateTransform(offsetLeft, offsetTop));
                return result;
            }

            /// <summary>
            /// Update the Adorner location.
            /// </summary>
            public void SetOffsets(double left, double top) {
                offsetLeft = left;
                offsetTop = top;
                // After new offsets, the adorner layer must update so it asks for the transform
                // again.
                UpdateLocation();
            }

            protected override Size MeasureOverride(Size constraint) {
                child.Measure(constraint);
                return child.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize) {
                //
                // Dock the child at (0,0) within the adorner,
                // but use the size of the adorner.
                //
                child.Arrange(new Rect(finalSize));
                return finalSize;
            }

            protected override Visual GetVisualChild(int index) {
                // There is exactly one child, so every index returns the rectangle.
                return child;
            }

            private void UpdateLocation() {
                AdornerLayer parent = Parent as AdornerLayer;
                if (parent != null) {
                    parent.Update(AdornedElement);
                }
            }
        } // End of private class DragAdorner

        /// <summary>
        /// Inserted as an  Adorner of the targetListItem/index
        /// </summary>
        private class InsertionAdorner : Adorner
        {
            #region Private Members
            /// <summary>
            /// Pen and triangle are frozen after they are built, so they stay unchanged and are
            /// reused on every redraw.
            /// </summary>
            private readonly Pen pen;
            private readonly PathGeometry triangle;
            #endregion

            #region Properties
            public bool IsDrawnAboveItem { private get; set; }
            #endregion

            #region Overrides
            /// <summary>
            /// The constructor.
            /// </summary>
            public InsertionAdorner(bool isInFirstHalf, UIElement adornedElement) : base(adornedElement)
            {
                IsDrawnAboveItem = isInFirstHalf;
                IsHitTestVisible = false;

                pen = new Pen
                {
                    Brush = new SolidColorBrush(Colors.Black),
                    Thickness = 2
                };
                pen.Freeze();

                // The triangle has its tip at (5,0) and its base from (0,-5) to (0,5), pointing
                // along +X. It is filled, not stroked.
                var seg1 = new LineSegment(new Point(0, -5), false);
                seg1.Freeze();
                var seg2 = new LineSegment(new Point(0, 5), false);
                seg2.Freeze();

                var figure = new PathFigure
                {
                    StartPoint = new Point(5, 0)
                };
                figure.Segments.Add(seg1);
                figure.Segments.Add(seg2);
                figure.Freeze();

                triangle = new PathGeometry();
                triangle.Figures.Add(figure);
                triangle.Freeze();
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                Point startPoint, endPoint;
                CalculateStartAndEndPoint(out startPoint, out endPoint);

                drawingContext.DrawLine(pen, startPoint, endPoint);
                // The tip points right at the start of the line, and rotated 180 degrees it points
                // left at the end, so both arrowheads point inward.
                DrawTriangle(drawingContext, startPoint, 0);
                DrawTriangle(drawingContext, endPoint, 180);
            }
            #endregion

            #region Utility Methods
            private void DrawTriangle(DrawingContext drawingContext, Point origin, double angle)
            {
                // The translation is pushed before the rotation, so the triangle turns around its
                // own origin and then moves to the given point. Both pushes are popped afterwards.
                drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y));
                drawingContext.PushTransform(new RotateTransform(angle));

                drawingContext.DrawGeometry(pen.Brush, null, triangle);

                drawingContext.Pop();
                drawingContext.Pop();
            }

            private void CalculateStartAndEndPoint(out Point startPoint, out Point endPoint)
            {
                startPoint = new Point();
                endPoint = new Point();

                double width, height;               

                Size size = AdornedElement.RenderSize;
                width = size.Width;
                height = AdornedElement.RenderSize.Height;

                // The line spans the item's full width at its top edge, or at its bottom edge when
                // it is drawn below. For example, an item 200 wide and 30 high gives a line from
                // (0,30) to (200,30).
                endPoint.X = width;

                if (!IsDrawnAboveItem)
                {
                    startPoint.Y = height;
                    endPoint.Y = height;
                }
            }
            #endregion

        } // End of private class InsertionAdorner

        #endregion //Private Classes
    }
}

// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Controls.PolygonOverlay): the overlay's view. It draws the include
// polygon (and the exclude polygon when it is shown) over its area; a point is selected and dragged with the left button, a
// double click adds a point after the selected one (or the nearest).
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telvonex.UI.Controls.PolygonOverlay
{
    public class PolygonOverlayControl : UserControl
    {
        private const double PickDistance = 8;

        private readonly Canvas canvas = new Canvas { Background = Brushes.Transparent, ClipToBounds = true };
        private readonly Polygon include = new Polygon { Stroke = Brushes.LimeGreen, StrokeThickness = 2 };
        private readonly Polygon exclude = new Polygon { Stroke = Brushes.Red, StrokeThickness = 2 };
        private PolygonOverlayControlViewModel viewModel;
        private bool dragging;

        public PolygonOverlayControl()
        {
            canvas.Children.Add(include);
            canvas.Children.Add(exclude);
            Content = canvas;
            DataContextChanged += (sender, e) => Attach(e.NewValue as PolygonOverlayControlViewModel);
            SizeChanged += (sender, e) => Draw();
            canvas.MouseLeftButtonDown += OnMouseDown;
            canvas.MouseMove += OnMouseMove;
            canvas.MouseLeftButtonUp += (sender, e) => { dragging = false; canvas.ReleaseMouseCapture(); };
        }

        private void Attach(PolygonOverlayControlViewModel newViewModel)
        {
            if (viewModel != null)
            {
                viewModel.IncludePoints.CollectionChanged -= OnPointsChanged;
                viewModel.ExcludePoints.CollectionChanged -= OnPointsChanged;
                viewModel.PropertyChanged -= OnPropertyChanged;
            }

            viewModel = newViewModel;
            if (viewModel != null)
            {
                viewModel.IncludePoints.CollectionChanged += OnPointsChanged;
                viewModel.ExcludePoints.CollectionChanged += OnPointsChanged;
                viewModel.PropertyChanged += OnPropertyChanged;
            }

            Draw();
        }

        private void OnPointsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Draw();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Draw();
        }

        private void Draw()
        {
            include.Points = new PointCollection(viewModel == null ? Enumerable.Empty<Point>() : viewModel.IncludePoints.Select(ToView));
            exclude.Points = new PointCollection(viewModel == null ? Enumerable.Empty<Point>() : viewModel.ExcludePoints.Select(ToView));
            exclude.Visibility = viewModel != null && viewModel.IsExcludePolygonVisible ? Visibility.Visible : Visibility.Hidden;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            var position = e.GetPosition(canvas);
            ObservableCollection<Point> polygon;
            int index;
            var picked = Pick(position, out polygon, out index);
            if (e.ClickCount == 2)
            {
                if (viewModel.SelectedPolygon != null)
                {
                    viewModel.AddPoint(viewModel.SelectedPolygon, viewModel.SelectedIndex, ToModel(position));
                }
                else if (polygon != null)
                {
                    viewModel.AddPoint(polygon, index, ToModel(position));
                }

                return;
            }

            if (picked)
            {
                viewModel.SelectPoint(polygon, index);
                dragging = true;
                canvas.CaptureMouse();
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (dragging && viewModel != null && viewModel.SelectedPolygon != null)
            {
                viewModel.MovePoint(viewModel.SelectedPolygon, viewModel.SelectedIndex, ToModel(e.GetPosition(canvas)));
            }
        }

        /// <summary>The nearest point of the shown polygons; true when it is within reach of the mouse.</summary>
        private bool Pick(Point position, out ObservableCollection<Point> polygon, out int index)
        {
            polygon = null;
            index = -1;
            var best = double.MaxValue;
            var polygons = viewModel.IsExcludePolygonVisible
                ? new[] { viewModel.IncludePoints, viewModel.ExcludePoints }
                : new[] { viewModel.IncludePoints };
            foreach (var candidate in polygons)
            {
                for (var i = 0; i < candidate.Count; i++)
                {
                    var distance = (ToView(candidate[i]) - position).Length;
                    if (distance < best)
                    {
                        best = distance;
                        polygon = candidate;
                        index = i;
                    }
                }
            }

            return best <= PickDistance;
        }

        private Point ToView(Point point)
        {
            return new Point((point.X + 1) / 2 * ActualWidth, (1 - point.Y) / 2 * ActualHeight);
        }

        private Point ToModel(Point point)
        {
            return new Point(ActualWidth > 0 ? point.X / ActualWidth * 2 - 1 : 0, ActualHeight > 0 ? 1 - point.Y / ActualHeight * 2 : 0);
        }
    }
}

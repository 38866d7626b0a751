// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Controls.PolygonOverlay): the include and exclude polygons drawn
// over a video, in the camera's coordinates (x and y from -1 to 1, y upwards), their points selected, moved, added and removed
// within the point limits.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace Telvonex.UI.Controls.PolygonOverlay
{
    public interface IPolygonOverlayControlViewModel : IViewModelBase
    {
        event EventHandler ReachedMaxPointLimit;

        event EventHandler ReachedMinPointLimit;

        IEnumerable<Point> IncludePolygon { get; }

        IEnumerable<Point> ExcludePolygon { get; }

        bool IsExcludePolygonVisible { get; set; }

        ICommand RemoveSelectedPointCommand { get; }

        void InitializePolygons(IEnumerable<Point> includePolygon, IEnumerable<Point> excludePolygon);
    }

    public class PolygonOverlayControlViewModel : ViewModelBase, IPolygonOverlayControlViewModel
    {
        public const int MaxPointCount = 20;
        public const int MinPointCount = 3;

        public PolygonOverlayControlViewModel()
        {
            IncludePoints = new ObservableCollection<Point>();
            ExcludePoints = new ObservableCollection<Point>();
            RemoveSelectedPointCommand = new RelayCommand(RemoveSelectedPoint, () => SelectedPolygon != null);
        }

        public event EventHandler ReachedMaxPointLimit;

        public event EventHandler ReachedMinPointLimit;

        public ObservableCollection<Point> IncludePoints { get; private set; }

        public ObservableCollection<Point> ExcludePoints { get; private set; }

        public IEnumerable<Point> IncludePolygon
        {
            get { return IncludePoints.ToList(); }
        }

        public IEnumerable<Point> ExcludePolygon
        {
            get { return ExcludePoints.ToList(); }
        }

        public bool IsExcludePolygonVisible
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                if (!value && SelectedPolygon == ExcludePoints)
                {
                    SelectedPolygon = null;
                }
            }
        }

        /// <summary>The polygon of the selected point (null when none is selected).</summary>
        public ObservableCollection<Point> SelectedPolygon { get; private set; }

        public int SelectedIndex { get; private set; }

        public ICommand RemoveSelectedPointCommand { get; private set; }

        public void InitializePolygons(IEnumerable<Point> includePolygon, IEnumerable<Point> excludePolygon)
        {
            Fill(IncludePoints, includePolygon);
            Fill(ExcludePoints, excludePolygon);
            SelectedPolygon = null;
        }

        public void SelectPoint(ObservableCollection<Point> polygon, int index)
        {
            SelectedPolygon = polygon;
            SelectedIndex = index;
        }

        /// <summary>Moves a point, kept within the video.</summary>
        public void MovePoint(ObservableCollection<Point> polygon, int index, Point point)
        {
            polygon[index] = new Point(Clamp(point.X), Clamp(point.Y));
        }

        /// <summary>Adds a point after <paramref name="index"/>, or tells that the polygon has as many as it may have.</summary>
        public void AddPoint(ObservableCollection<Point> polygon, int index, Point point)
        {
            if (polygon.Count >= MaxPointCount)
            {
                Raise(ReachedMaxPointLimit);
                return;
            }

            polygon.Insert(index + 1, new Point(Clamp(point.X), Clamp(point.Y)));
            SelectPoint(polygon, index + 1);
        }

        private void RemoveSelectedPoint()
        {
            var polygon = SelectedPolygon;
            if (polygon == null)
            {
                return;
            }

            if (polygon.Count <= MinPointCount)
            {
                Raise(ReachedMinPointLimit);
                return;
            }

            polygon.RemoveAt(SelectedIndex);
            SelectedPolygon = null;
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static void Fill(ObservableCollection<Point> polygon, IEnumerable<Point> points)
        {
            polygon.Clear();
            foreach (var point in points ?? Enumerable.Empty<Point>())
            {
                polygon.Add(point);
            }
        }

        private static double Clamp(double value)
        {
            return Math.Max(-1.0, Math.Min(1.0, value));
        }
    }
}

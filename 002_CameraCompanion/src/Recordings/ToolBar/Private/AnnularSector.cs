/*
 * Draws a ring segment, a slice of an annulus, as a WPF shape. Both circles are centred at the
 * bottom middle of the control, and angles are in degrees measured clockwise from straight up. The
 * shape therefore asks for a box two outer radii wide and one outer radius high, which is enough
 * for a half ring above the bottom edge. DefiningGeometry turns the two angles and two radii into
 * four corner points and joins them with two straight edges and two arcs. Changing either angle
 * triggers a redraw.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Geometry = System.Windows.Media.Geometry;

namespace CameraCompanion.Recordings.ToolBar.Private
{
    internal class AnnularSector : Shape
    {
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(AnnularSector), new PropertyMetadata(OnAnglesChanged));

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(AnnularSector), new PropertyMetadata(OnAnglesChanged));

        public static readonly DependencyProperty OuterRadiusProperty =
            DependencyProperty.Register("OuterRadius", typeof(double), typeof(AnnularSector));

        public static readonly DependencyProperty InnerRadiusProperty =
            DependencyProperty.Register("InnerRadius", typeof(double), typeof(AnnularSector));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double OuterRadius
        {
            get { return (double)GetValue(OuterRadiusProperty); }
            set { SetValue(OuterRadiusProperty, value); }
        }

        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            get
            {
                // By definition, StartAngle should be smaller than EndAngle, but if that's not the case, swap them
                var startAngle = Math.Min(StartAngle, EndAngle);
                var endAngle = Math.Max(StartAngle, EndAngle);

                // Force the angle to be in 0...360 range
                startAngle = (startAngle + 360) % 360;
                // Adding 360 before the modulo brings angles from -360 upward into range, e.g. -30
                // becomes 330 and 370 becomes 10.
                endAngle = (endAngle + 360) % 360;

                // Bottom centre of the laid-out control, shared by the inner and outer circle.
                var origin = new Point(this.ActualWidth / 2.0, this.ActualHeight);

                var innerStart = GetPoint(origin, startAngle, this.InnerRadius);
                var outerStart = GetPoint(origin, startAngle, this.OuterRadius);
                var innerEnd = GetPoint(origin, endAngle, this.InnerRadius);
                var outerEnd = GetPoint(origin, endAngle, this.OuterRadius);

                // Path order: from inner start out to outer start, clockwise along the outer
                // circle to outer end, in to inner end, then counterclockwise back along the inner
                // circle. The figure is closed, so the fill covers just the ring slice.
                var segments = new PathSegment[]
                               {
                                   new LineSegment(outerStart, true),
                                   new ArcSegment(outerEnd, this.OuterCircleSize, 0, this.IsLargeArc, SweepDirection.Clockwise, true),
                                   new LineSegment(innerEnd, true),
                                   new ArcSegment(innerStart, this.InnerCircleSize, 0, this.IsLargeArc, SweepDirection.Counterclockwise, true)
                               };

                var figure = new PathFigure(innerStart, segments, true);
                var result = new PathGeometry();
                result.Figures.Add(figure);
                return result;
            }
        }

        private Size OuterCircleSize
        {
            get
            {
                return new Size(this.OuterRadius, this.OuterRadius);
            }
        }

        private Size InnerCircleSize
        {
            get
            {
                return new Size(this.InnerRadius, this.InnerRadius);
            }
        }

        private bool IsLargeArc
        {
            // ArcSegment must be told which of the two possible arcs to draw; a span over 180
            // degrees picks the longer one, e.g. 30 to 250 gives 220, a large arc.
            get { return Math.Abs(this.EndAngle - this.StartAngle) % 360 > 180; }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(this.OuterRadius * 2, this.OuterRadius);
        }

        private static void OnAnglesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AnnularSector)d).InvalidateVisual();
        }

        private static Point GetPoint(Point origin, double angle, double radius)
        {
            // Subtracting 90 moves the zero angle to straight up. Because WPF's y axis points
            // down, 0 gives (0, -radius) and 90 gives (radius, 0), so angles grow clockwise.
            var x = radius * Math.Cos(AngleToRadians(angle - 90));
            var y = radius * Math.Sin(AngleToRadians(angle - 90));
            var result = new Point(x, y);
            result.Offset(origin.X, origin.Y);
            return result;
        }

        private static double AngleToRadians(double angle)
        {
            return (angle * Math.PI) / 180;
        }
    }
}

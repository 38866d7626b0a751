/*
 * Draws a ring segment between StartAngle and EndAngle, centred on the bottom middle of the
 * element and reaching up to OuterRadius. The geometry is rebuilt on demand from the four
 * dependency properties. The angles are ordered and normalized, the corner points are computed by
 * GetPoint, and an outline of two straight edges and two arcs is closed into a path. Angle changes
 * invalidate the visual.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;

namespace CameraCompanion.Components.Recordings.ToolBar
{
    public class AnnularSector : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(AnnularSector), new PropertyMetadata(OnAnglesChanged));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle", typeof(double), typeof(AnnularSector), new PropertyMetadata(OnAnglesChanged));

        public static readonly DependencyProperty OuterRadiusProperty = DependencyProperty.Register(
            "OuterRadius", typeof(double), typeof(AnnularSector));

        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register(
            "InnerRadius", typeof(double), typeof(AnnularSector));

        /// <summary>
        /// Gets or sets the start angle.
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the end angle.
        /// </summary>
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

        protected override Geometry DefiningGeometry
        {
            get
            {
                // Orders the angles so the sweep always runs from the smaller to the larger, then
                // wraps each into 0–360 for inputs of -360 and above. For example, StartAngle -30
                // and EndAngle 30 become 330 and 30.
                double startAngle = Math.Min(StartAngle, EndAngle);
                double endAngle = Math.Max(StartAngle, EndAngle);

                startAngle = (startAngle + 360) % 360;
                endAngle = (endAngle + 360) % 360;

                // The origin sits at the bottom centre, matching MeasureOverride's size of
                // 2×OuterRadius wide by OuterRadius high, so a sector above the origin fits the
                // measured area.
                var origin = new Point(ActualWidth / 2, ActualHeight);
                Point innerStart = GetPoint(origin, startAngle, InnerRadius);
                Point outerStart = GetPoint(origin, startAngle, OuterRadius);
                Point innerEnd = GetPoint(origin, endAngle, InnerRadius);
                Point outerEnd = GetPoint(origin, endAngle, OuterRadius);

                // The outline starts at the inner start, goes by a line out to the outer start,
                // takes a clockwise arc to the outer end, a line in to the inner end, and a
                // counter-clockwise arc back. For -30..30, the clockwise outer arc passes through
                // the top.
                var segments = new PathSegment[]
                {
                    new LineSegment(outerStart, true),
                    new ArcSegment(outerEnd, OuterCircleSize, 0, IsLargeArc, SweepDirection.Clockwise, true),
                    new LineSegment(innerEnd, true),
                    new ArcSegment(innerStart, InnerCircleSize, 0, IsLargeArc, SweepDirection.Counterclockwise, true)
                };

                var figure = new PathFigure(innerStart, segments, true);
                return new PathGeometry { Figures = { figure } };
            }
        }

        private Size OuterCircleSize { get { return new Size(OuterRadius, OuterRadius); } }
        private Size InnerCircleSize { get { return new Size(InnerRadius, InnerRadius); } }
        /// <summary>
        /// Uses the raw, unwrapped angles: -30..30 gives 60, a small arc, while 0..270 gives 270, a
        /// large one.
        /// </summary>
        private bool IsLargeArc { get { return Math.Abs(EndAngle - StartAngle) % 360 > 180; } }

        /// <summary>
        /// Override MeasureOverride so that the shape can request a proper size.
        /// </summary>
        /// <param name="constraint">The input size.</param>
        /// <returns>The requested size.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(OuterRadius * 2, OuterRadius);
        }

        private static void OnAnglesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sector = (AnnularSector)d;
            sector.InvalidateVisual();
        }

        private static Point GetPoint(Point origin, double angle, double radius)
        {
            // Subtracting 90 measures angles clockwise from straight up, because WPF's y axis
            // points down. Angle 0 gives (0, -radius), above the origin, and angle 90 gives
            // (radius, 0), to its right.
            double x = radius * Math.Cos(AngleToRadians(angle - 90));
            double y = radius * Math.Sin(AngleToRadians(angle - 90));

            var point = new Point(x, y);
            point.Offset(origin.X, origin.Y);

            return point;
        }

        private static double AngleToRadians(double angle)
        {
            return angle * Math.PI / 180d;
        }
    }
}

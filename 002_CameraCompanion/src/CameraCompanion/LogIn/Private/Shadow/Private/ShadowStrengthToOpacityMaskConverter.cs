/*
 * Converts a shadow strength into a linear gradient brush for one of eight shadow pieces on a 3×3
 * grid. The converter parameter is a Point holding the piece's column and row, and the centre
 * (1,1) is rejected. Strength is clamped to 0..1 and becomes the alpha of a black starting stop.
 * The gradient fades to fully transparent over the whole brush for edge pieces, or by offset 0.6
 * for corner pieces.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CameraCompanion.LogIn.Private.Shadow.Private
{
    [ValueConversion(typeof(double), typeof(LinearGradientBrush))]
    internal class ShadowStrengthToOpacityMaskConverter : IValueConverter
    {
        private const double MinShadowStrength = 0;
        private const double MaxShadowStrength = 1;

        private static readonly Color EndColor = Color.FromArgb(0, 0, 0, 0);

        private const double FirstOffset = 0;
        private const double EdgeEndOffset = 1;
        private const double CornerEndOffset = 0.6;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double; any other type throws on this cast.
            var shadowStrength = (double) value;
            if (shadowStrength < MinShadowStrength)
            {
                shadowStrength = MinShadowStrength;
            }
            else if (shadowStrength > MaxShadowStrength)
            {
                shadowStrength = MaxShadowStrength;
            }

            // Example: strength 0.5 gives 127.5, which Convert.ToByte rounds to even, 128. A
            // strength of 1 gives alpha 255 and 0 gives 0.
            var color = Color.FromArgb(System.Convert.ToByte(shadowStrength * 255d), 0, 0, 0);
            // The parameter must be a boxed Point, usually supplied from XAML.
            var shadowPosition = (Point) parameter;

            var brush = GetBrush(shadowPosition);
            brush.GradientStops.Add(new GradientStop(color, FirstOffset));

            // Example: top edge (1,0) fades across the full height. Top-left corner (0,0) is
            // already transparent 60% of the way along its diagonal.
            var lastOffset = IsEdgeShadow(shadowPosition) ? EdgeEndOffset : CornerEndOffset;
            brush.GradientStops.Add(new GradientStop(EndColor, lastOffset));

            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For each allowed piece, the start point is the side facing the grid centre and the end
        /// point is its outer side. Example: (0,0) runs from bottom-right (1,1) to top-left (0,0),
        /// and (2,1) runs from left (0,0) to right (1,0).
        /// </summary>
        private static LinearGradientBrush GetBrush(Point shadowPosition)
        {
            if (shadowPosition.X == 0 && shadowPosition.Y == 0)
            {
                return new LinearGradientBrush {StartPoint = new Point(1, 1), EndPoint = new Point(0, 0)};
            }

            if (shadowPosition.X == 1 && shadowPosition.Y == 0)
            {
                return new LinearGradientBrush {StartPoint = new Point(1, 1), EndPoint = new Point(1, 0)};
            }

            if (shadowPosition.X == 2 && shadowPosition.Y == 0)
            {
                return new LinearGradientBrush {StartPoint = new Point(0, 1), EndPoint = new Point(1, 0)};
            }

            if (shadowPosition.X == 0 && shadowPosition.Y == 1)
            {
                return new LinearGradientBrush {StartPoint = new Point(1, 0), EndPoint = new Point(0, 0)};
            }

            if (shadowPosition.X == 2 && shadowPosition.Y == 1)
            {
                return new LinearGradientBrush {StartPoint = new Point(0, 0), EndPoint = new Point(1, 0)};
            }

            if (shadowPosition.X == 0 && shadowPosition.Y == 2)
            {
                return new LinearGradientBrush {StartPoint = new Point(1, 0), EndPoint = new Point(0, 1)};
            }

            if (shadowPosition.X == 1 && shadowPosition.Y == 2)
            {
                return new LinearGradientBrush {StartPoint = new Point(0, 0), EndPoint = new Point(0, 1)};
            }

            if (shadowPosition.X == 2 && shadowPosition.Y == 2)
            {
                return new LinearGradientBrush {StartPoint = new Point(0, 0), EndPoint = new Point(1, 1)};
            }

            // Reached for the centre (1,1) or any coordinate outside 0..2, so Convert throws
            // ArgumentException before a brush is returned.
            throw new ArgumentException("Invalid shadow position");
        }

        private static bool IsEdgeShadow(Point shadowPosition)
        {
            // True for (1,0), (0,1), (2,1) and (1,2) and false for the four corners. (1,1) never
            // gets here, because GetBrush throws first.
            return shadowPosition.X == 1 || shadowPosition.Y == 1;
        }
    }
}

/*
 * Converts a shadow strength into an opacity mask for one cell of a shadow drawn as a 3x3 grid
 * around content. The converter parameter is a Point giving the cell's column and row, each 0 to
 * 2. The strength is clamped to 0..1 and becomes the alpha of black at the start of a linear
 * gradient, which fades to transparent as it runs outward from the content.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CameraCompanion.Controls.Shadow.Private
{
    [ValueConversion(typeof(double), typeof(LinearGradientBrush))]
    internal class ShadowStrengthToOpacityMaskConverter : IValueConverter
    {
        private const double MinShadowStrength = 0.0;
        private const double MaxShadowStrength = 1.0;
        private const double FirstOffset = 0.0;
        private const double EdgeEndOffset = 1.0;
        private const double CornerEndOffset = 0.6;
        /// <summary>
        /// Transparent black is used because an opacity mask uses only the alpha channel.
        /// </summary>
        private static readonly Color EndColor = Color.FromArgb(0x00, 0x00, 0x00, 0x00);

        /// <summary>
        /// value must be a boxed double and parameter a boxed Point, or the casts below throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var shadowStrength = (double)value;
            if (shadowStrength < MinShadowStrength)
            {
                shadowStrength = MinShadowStrength;
            }
            else if (shadowStrength > MaxShadowStrength)
            {
                shadowStrength = MaxShadowStrength;
            }

            // Scales 0..1 to 0..255. Convert.ToByte rounds halves to even, so a strength of 0.5
            // gives 127.5 and then an alpha of 128.
            var adjustedAlpha = System.Convert.ToByte(shadowStrength * 0xFF);
            var startColor = Color.FromArgb(adjustedAlpha, 0x00, 0x00, 0x00);

            var shadowPosition = (Point)parameter;
            var shadowOpacityGradient = GetBrush(shadowPosition);

            shadowOpacityGradient.GradientStops.Add(new GradientStop(startColor, FirstOffset));

            // A corner cell such as (0,0) is fully transparent from offset 0.6 on, leaving the
            // outer 40% of its diagonal clear. An edge cell such as (1,0) fades over its whole
            // length.
            var endOffset = IsEdgeShadow(shadowPosition) ? EdgeEndOffset : CornerEndOffset;
            shadowOpacityGradient.GradientStops.Add(new GradientStop(EndColor, endOffset));

            return shadowOpacityGradient;
        }

        /// <summary>
        /// Each case puts StartPoint on the side or corner nearest the centre cell, so the opaque
        /// end touches the content. For example, top-left (0,0) runs from (1,1) to (0,0). The
        /// centre (1,1) and any coordinate outside 0..2 throw ArgumentException.
        /// </summary>
        private static LinearGradientBrush GetBrush(Point shadowPosition)
        {
            if (shadowPosition.X == 0 && shadowPosition.Y == 0)
            {
                return new LinearGradientBrush
                {
                    StartPoint = new Point(1, 1),
                    EndPoint = new Point(0, 0)
                };
            }

            if (shadowPosition.X == 1 && shadowPosition.Y == 0)
            {
                return new LinearGradientBrush
                {
                    StartPoint = new Point(1, 1),
                    EndPoint = new Point(1, 0)
                };
            }

            if (shadowPosition.X == 2 && shadowPosition.Y == 0)
            {
                return new LinearGradientBrush
                {
                    StartPoint = new Point(0, 1),
                    EndPoint = new Point(1, 0)
                };
            }

            if (shadowPosition.X == 0 && shadowPosition.Y == 1)
            {
                return new LinearGradientBrush
                {
                    StartPoint = new Point(1, 0),
                    EndPoint = new Point(0, 0)
                };
            }

            if (shadowPosition.X == 2 && shadowPosition.Y == 1)
            {
                return new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 0)
                };
            }

            if (shadowPosition.X == 0 && shadowPosition.Y == 2)
            {
                return new LinearGradientBrush
                {
                    StartPoint = new Point(1, 0),
                    EndPoint = new Point(0, 1)
                };
            }

            if (shadowPosition.X == 1 && shadowPosition.Y == 2)
            {
                return new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1)
                };
            }

            if (shadowPosition.X == 2 && shadowPosition.Y == 2)
            {
                return new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 1)
                };
            }

            throw new ArgumentException("Invalid shadow position");
        }

        /// <summary>
        /// GetBrush has already rejected (1,1), so among the cells left, a 1 in either coordinate
        /// marks a side rather than a corner.
        /// </summary>
        private static bool IsEdgeShadow(Point shadowPosition)
        {
            return (shadowPosition.X == 1) || (shadowPosition.Y == 1);
        }

        /// <summary>
        /// The converter works one way only, and a binding that writes back gets
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

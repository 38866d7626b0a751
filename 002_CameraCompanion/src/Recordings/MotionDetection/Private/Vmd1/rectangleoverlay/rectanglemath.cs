/*
 * Converts rectangles between the camera's 0-to-9999 coordinate range and on-screen pixel
 * coordinates, and clamps a value into a range that starts at zero.
 */
using System;
using System.Drawing;
using System.Windows;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay
{
    internal static class RectangleMath
    {
        private const int CameraMaxValue = 9999;

        /// <summary>
        /// Clamps to the range 0 to maxValue. If maxValue is negative, the result is maxValue.
        /// </summary>
        public static double GetValueWithinRange(double testValue, double maxValue)
        {
            return Math.Min(Math.Max(0.0, testValue), maxValue);
        }

        public static Rect TransformToComputerWindowCoordinates(Rectangle window, double totalHeight, double totalWidth)
        {
            var xFactor = window.Left / (double)CameraMaxValue;
            var yFactor = window.Top / (double)CameraMaxValue;
            var widthFactor = (window.Right - (double)window.Left) / CameraMaxValue;
            var heightFactor = (window.Bottom - (double)window.Top) / CameraMaxValue;

            return new Rect(xFactor * totalWidth, yFactor * totalHeight, widthFactor * totalWidth, heightFactor * totalHeight);
        }

        /// <summary>
        /// Casting to int truncates, so values round down. For example, 100 pixels of 400 becomes
        /// (int)(0.25 * 9999) = 2499. Height comes before width here, and totalWidth comes before
        /// totalHeight, which is the reverse of the method above.
        /// </summary>
        public static Rectangle TransformToCameraCoordinates(double x, double y, double height, double width, double totalWidth, double totalHeight)
        {
            var xCoordinate = (int)((x / totalWidth) * (CameraMaxValue));
            var yCoordinate = (int)((y / totalHeight) * (CameraMaxValue));
            var widthCoordinate = (int)((width / totalWidth) * (CameraMaxValue));
            var heightCoordinate = (int)((height / totalHeight) * (CameraMaxValue));

            return new Rectangle(xCoordinate, yCoordinate, widthCoordinate, heightCoordinate);
        }
    }
}

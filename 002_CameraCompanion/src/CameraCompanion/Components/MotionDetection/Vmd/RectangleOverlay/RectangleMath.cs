/*
 * Converts rectangles between the camera's 0 to 9999 coordinate scale and on-screen pixel sizes,
 * and clamps values into a range.
 */
using System;
using System.Drawing;
using System.Windows;

namespace CameraCompanion.Components.MotionDetection.Vmd.RectangleOverlay
{
    internal static class RectangleMath
    {
        private const int CameraMaxValue = 9999;

        /// <summary>
        /// Clamps into 0..maxValue: -5 gives 0, and 350 with max 300 gives 300.
        /// </summary>
        public static double GetValueWithinRange(double testValue, double maxValue)
        {
            return Math.Min(Math.Max(0, testValue), maxValue);
        }

        /// <summary>
        /// Note the total parameters come height first here but width first in the reverse method.
        /// Left 5000 on an 800-wide area gives about 400.04.
        /// </summary>
        public static Rect TransformToComputerWindowCoordinates(Rectangle window, double totalHeight, double totalWidth)
        {
            var x = window.Left/(double) CameraMaxValue*totalWidth;
            var y = window.Top/(double) CameraMaxValue*totalHeight;
            var width = (window.Right - window.Left)/(double) CameraMaxValue*totalWidth;
            var height = (window.Bottom - window.Top)/(double) CameraMaxValue*totalHeight;

            return new Rect(x, y, width, height);
        }

        public static Rectangle TransformToCameraCoordinates(double x, double y, double height, double width,
            double totalWidth, double totalHeight)
        {
            // The int cast truncates, so x 400 of 800 gives 4999 rather than 4999.5, and a round
            // trip can drift by one unit.
            var left = (int) ((x/totalWidth)*CameraMaxValue);
            var top = (int) ((y/totalHeight)*CameraMaxValue);
            var mappedWidth = (int) ((width/totalWidth)*CameraMaxValue);
            var mappedHeight = (int) ((height/totalHeight)*CameraMaxValue);

            return new Rectangle(left, top, mappedWidth, mappedHeight);
        }
    }
}

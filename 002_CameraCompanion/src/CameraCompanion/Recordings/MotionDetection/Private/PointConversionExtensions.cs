/*
 * Converts sequences of points between System.Drawing PointF and System.Windows Point, keeping X
 * and Y; both methods are lazy, so the source is read only when the result is enumerated.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
	internal static class PointConversionExtensions
	{
		public static IEnumerable<Point> ToPoint(this IEnumerable<PointF> source)
		{
			return source.Select(p => new Point(p.X, p.Y));
		}

		public static IEnumerable<PointF> ToPointF(this IEnumerable<Point> source)
		{
			// Point holds doubles, so the float cast can lose precision; converting from PointF
			// widens without loss.
			return source.Select(p => new PointF((float)p.X, (float)p.Y));
		}
	}
}

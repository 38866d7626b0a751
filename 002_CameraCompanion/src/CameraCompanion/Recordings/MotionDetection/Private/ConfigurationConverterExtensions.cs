/*
 * Converts a Vmd2Configuration into a Vmd3Configuration: the include area and exclude area come
 * from the Vmd2 settings, and every other value is taken from a fixed default configuration.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
	internal static class ConfigurationConverterExtensions
	{
		/// <summary>
		/// Four corners of a square at plus and minus 0.97 on both axes, given as the include area
		/// of the default configuration.
		/// </summary>
		private static readonly IEnumerable<PointF> DefaultDetectionArea = new List<PointF>
		{
			new PointF(0.97F, 0.97F),
			new PointF(0.97F, -0.97F),
			new PointF(-0.97F, -0.97F),
			new PointF(-0.97F, 0.97F),
		};

		/// <summary>
		/// Built once and shared; ToVmd3Configuration reads its exclude areas and its remaining
		/// settings, and takes the include area from the Vmd2 configuration instead.
		/// </summary>
		private static readonly Vmd3Configuration DefaultVmd3Configuration = new Vmd3Configuration(
			DefaultDetectionArea,
			Enumerable.Empty<IEnumerable<PointF>>(),
			1,
			-10,
			-10,
			-15,
			false);

		public static Vmd3Configuration ToVmd3Configuration(this Vmd2Configuration vmd2Configuration)
		{
			// A non-empty Vmd2 exclude area becomes the single polygon in the list; an empty one
			// gives the default's exclude areas, built from an empty sequence, so there are no
			// exclusions.
			IEnumerable<IEnumerable<PointF>> excludeAreas = vmd2Configuration.ExcludeArea.Any()
				                                                ? new List<IEnumerable<PointF>>
				                                                {
					                                                vmd2Configuration.ExcludeArea
				                                                }
				                                                : DefaultVmd3Configuration.ExcludeAreas;

			return new Vmd3Configuration(
				vmd2Configuration.IncludeArea,
				excludeAreas,
				DefaultVmd3Configuration.ObjectDuration,
				DefaultVmd3Configuration.ObjectWidth,
				DefaultVmd3Configuration.ObjectHeight,
				DefaultVmd3Configuration.TraveledDistance,
				DefaultVmd3Configuration.VisualConfirmation);
		}
	}
}

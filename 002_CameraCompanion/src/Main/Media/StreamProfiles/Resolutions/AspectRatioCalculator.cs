/*
 * Maps dimensions, or ratio and resolution text, to an AspectRatio value by exact
 * cross-multiplication. Zero sides, text that fails to parse, and ratios matching none of the five
 * known ones give Unknown. Both parse methods end in Calculate.
 */
using System;

namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    internal static class AspectRatioCalculator
    {
        public static AspectRatio Calculate(double width, double height)
        {
            if (width.Equals(0) || height.Equals(0))
            {
                return AspectRatio.Unknown;
            }
            // 1920x1080 gives 1080*16 = 17280 and 1920*9 = 17280, so it is SixteenByNine. Equality
            // is exact. For 1366x768, 12288 does not equal 12294 and none of the later checks
            // match either, so the result is Unknown.
            if ((height * 16).Equals((width * 9)))
            {
                return AspectRatio.SixteenByNine;
            }
            if ((height * 16).Equals((width * 10)))
            {
                return AspectRatio.SixteenByTen;
            }
            if ((height * 4).Equals(width * 3))
            {
                return AspectRatio.FourByThree;
            }
            if ((height * 5).Equals(width * 4))
            {
                return AspectRatio.FiveByFour;
            }
            if ((height * 8).Equals(width * 3))
            {
                return AspectRatio.EightByThree;
            }
            return AspectRatio.Unknown;
        }

        public static AspectRatio ParseAspectRatio(string aspectRatio)
        {
            if (String.IsNullOrWhiteSpace(aspectRatio))
            {
                return AspectRatio.Unknown;
            }
            string[] sides = aspectRatio.Split(':');
            double width, height;
            // Requires exactly two parts. Parsing uses the current culture, so "4:3" gives width 4
            // and height 3, which is FourByThree.
            if (sides.Length == 2 && double.TryParse(sides[0], out width) && double.TryParse(sides[1], out height))
            {
                return Calculate(width, height);
            }
            return AspectRatio.Unknown;
        }

        public static AspectRatio ParseResolutionToAspectRatio(string resolution)
        {
            if (String.IsNullOrWhiteSpace(resolution))
            {
                return AspectRatio.Unknown;
            }
            string[] sides = resolution.Split('x');
            double width, height;
            // Needs only more than one part, and any parts after the second are ignored. For
            // example, "1280x720x30" is calculated as 1280 by 720.
            if (sides.Length > 1 && double.TryParse(sides[0], out width) && double.TryParse(sides[1], out height))
            {
                return Calculate(width, height);
            }
            return AspectRatio.Unknown;
        }
    }
}

/*
 * Represents a video resolution by width and height and computes its AspectRatio once, at
 * construction. It classifies the resolution against fixed thresholds for low, high and
 * multistream use, and compares equality by width and height only. ToString gives WxH in invariant
 * culture. ToDisplayString adds a ratio label when one is recognised. Named subclasses replace the
 * text and get no label.
 */
using System;
using System.Globalization;

namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    public class Resolution : IEquatable<Resolution>
    {
        /// <summary>
        /// IsLow and IsHigh check only the width: 640 counts as low and 641 as high.
        /// </summary>
        private const int LowResolutionLimit = 640;
        /// <summary>
        /// Equals 921600 pixels. A 1280x720 resolution meets it exactly, while 1024x768 (786432
        /// pixels) does not.
        /// </summary>
        private const int MultistreamPixelCountThreshold = 1280 * 720;
        private const string ResolutionFormat = "{0}x{1}";
        private const string ResolutionAspectRatioFormat = "{0} ({1})";

        private const string SixteenByNineSuffix = "16:9";
        private const string SixteenByTenSuffix = "16:10";
        private const string FourByThreeSuffix = "4:3";
        private const string FiveByFourSuffix = "5:4";
        private const string EightByThreeSuffix = "8:3";

        private readonly int width;
        private readonly int height;
        private readonly bool? isNative;
        private readonly AspectRatio aspectRatio;

        /// <summary>
        /// isNative is kept exactly as passed, including null.
        /// </summary>
        public Resolution(int width, int height, bool? isNative = null)
        {
            this.width = width;
            this.height = height;
            this.isNative = isNative;
            aspectRatio = AspectRatioCalculator.Calculate(width, height);
        }
        public Resolution(int width, int height, AspectRatio nativeAspectRatio)
        {
            this.width = width;
            this.height = height;
            aspectRatio = AspectRatioCalculator.Calculate(width, height);
            // Never null from this constructor. 1280x720 with native SixteenByNine gives true.
            // 800x600 gives false, and any resolution gives false when the native ratio is
            // Unknown.
            this.isNative = (aspectRatio != AspectRatio.Unknown && aspectRatio == nativeAspectRatio);
        }


        public AspectRatio AspectRatio
        {
            get { return aspectRatio; }
        }

        public int PixelCount
        {
            get { return Width * Height; }
        }

        public int Height
        {
            get { return height; }
        }

        public int Width
        {
            get { return width; }
        }

        public bool? IsNative
        {
            get { return isNative; }
        }

        public bool IsHighEnoughForMultistream
        {
            get { return PixelCount >= MultistreamPixelCountThreshold; }
        }

        public virtual bool IsHigh
        {
            get { return width > LowResolutionLimit; }
        }

        public virtual bool IsLow
        {
            // Zero width is excluded, so 0x0 is neither low nor high, since 0 > 640 is also false.
            get { return (width != 0) && width <= LowResolutionLimit; }
        }

        public static Resolution UnknownResolution
        {
            // A new instance is returned on each call. Compare against it with Equals, because ==
            // here is reference equality.
            get { return new Resolution(0, 0); }
        }

        /// <summary>
        /// Ignores isNative and aspect ratio, and expects a non-null argument because it reads
        /// other's members directly.
        /// </summary>
        public bool Equals(Resolution other)
        {
            return (Width == other.Width && Height == other.Height);
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, ResolutionFormat, Width, Height);
        }

        public string ToDisplayString()
        {
            string aspectRatioSuffix = GetAspectRatioSuffix();
            // For example, 1920x1080 gives "1920x1080 (16:9)", 1366x768 gives just "1366x768", and
            // a named resolution gives its name.
            return !string.IsNullOrEmpty(aspectRatioSuffix)
                       ? String.Format(CultureInfo.InvariantCulture, ResolutionAspectRatioFormat, this, aspectRatioSuffix)
                       : ToString();
        }

        protected virtual string GetAspectRatioSuffix()
        {
            // Named resolutions return an empty suffix, so ToDisplayString falls back to their
            // overridden ToString.
            if (this is NamedResolution)
            {
                return string.Empty;
            }

            switch (AspectRatio)
            {
                case AspectRatio.FourByThree:
                    return FourByThreeSuffix;
                case AspectRatio.FiveByFour:
                    return FiveByFourSuffix;
                case AspectRatio.SixteenByNine:
                    return SixteenByNineSuffix;
                case AspectRatio.SixteenByTen:
                    return SixteenByTenSuffix;
                case AspectRatio.EightByThree:
                    return EightByThreeSuffix;
                default:
                    return string.Empty;
            }
        }
    }
}

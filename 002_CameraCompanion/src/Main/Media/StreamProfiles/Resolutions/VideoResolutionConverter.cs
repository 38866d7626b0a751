/*
 * Turns resolution text into a Resolution. Two integer parts split on a lowercase x give a plain
 * Resolution. The four known names, matched case-insensitively, give a NamedResolution with fixed
 * dimensions. Any other text gives a NamedUnknownResolution that keeps the text. Null or
 * whitespace gives the 0x0 UnknownResolution.
 */
using System;

namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    public static class VideoResolutionConverter
    {
        private const int WidthInQCif = 160;
        private const int HeightInQCif = 120;

        private const int WidthInCif = 320;
        private const int HeightInCif = 240;

        private const int WidthIn4Cif = 720;
        private const int HeightIn4Cif = 540;

        private const int WidthInD1 = 800;
        private const int HeightInD1 = 600;

        private const string ResolutionQCifName = "QCIF";
        private const string ResolutionCifName = "CIF";
        private const string Resolution4CifName = "4CIF";
        private const string ResolutionD1Name = "D1";

        private const char WidthHeightSeparator = 'x';

        /// <summary>
        /// With the default Unknown native ratio, the constructor sets IsNative to false, not null.
        /// </summary>
        public static Resolution ParseResolution(string resolution, AspectRatio nativeAspectRatio = AspectRatio.Unknown)
        {
            if (String.IsNullOrWhiteSpace(resolution))
            {
                return Resolution.UnknownResolution;
            }

            string[] widthAndHeight = resolution.Split(WidthHeightSeparator);
            int width, height;
            // The split is case-sensitive and needs exactly two parts parsed with the current
            // culture. "1280x720" gives 1280 by 720, while "1280X720" falls through to the
            // NamedUnknownResolution at the end.
            if (widthAndHeight.Length == 2 && Int32.TryParse(widthAndHeight[0], out width) && Int32.TryParse(widthAndHeight[1], out height))
            {
                return new Resolution(width, height, nativeAspectRatio);
            }

            // Input "cif" matches here, and the result's ToString is the constant "CIF", not the
            // input's casing.
            if (resolution.Equals(ResolutionQCifName, StringComparison.OrdinalIgnoreCase))
            {
                return new NamedResolution(WidthInQCif, HeightInQCif,ResolutionQCifName);
            }
            if (resolution.Equals(ResolutionCifName, StringComparison.OrdinalIgnoreCase))
            {
                return new NamedResolution(WidthInCif, HeightInCif, ResolutionCifName);
            }
            if (resolution.Equals(Resolution4CifName, StringComparison.OrdinalIgnoreCase))
            {
                return new NamedResolution(WidthIn4Cif, HeightIn4Cif, Resolution4CifName);
            }
            if (resolution.Equals(ResolutionD1Name, StringComparison.OrdinalIgnoreCase))
            {
                return new NamedResolution(WidthInD1, HeightInD1, ResolutionD1Name);
            }

            // Has width and height 0, so it is neither low nor high, and ResolutionFilter treats
            // it as equal to UnknownResolution.
            return new NamedUnknownResolution(resolution);
        }
    }
}

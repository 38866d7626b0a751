// Stand-in for the maker's library ValleRa (DirectShow dewarp filter): the tilt orientation values that IDewarpingTransform.TiltOrientation (an int) takes.
namespace ValleRa
{
    public static class MediaTilt
    {
        public const int MediaTilt_Wall = 1;
        public const int MediaTilt_Ceiling = 2;
        public const int MediaTilt_Desk = 3;
    }
}

/*
 * Names the aspect ratios a resolution can have; Unknown is the first member, so it is the default
 * value.
 */
namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    public enum AspectRatio
    {
        Unknown,
        FourByThree,
        FiveByFour,
        SixteenByNine,
        SixteenByTen,
        EightByThree
    }
}

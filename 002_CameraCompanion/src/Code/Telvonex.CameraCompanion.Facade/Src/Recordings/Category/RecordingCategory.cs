/*
 * Recording categories with fixed numeric values. Unknown is zero, so it is the enum's default
 * value.
 */
namespace CameraCompanion.Recordings
{
    public enum RecordingCategory
    {
        Unknown = 0,
        Motion = 1,
        Continuous = 2,
        Low = 3
    }
}

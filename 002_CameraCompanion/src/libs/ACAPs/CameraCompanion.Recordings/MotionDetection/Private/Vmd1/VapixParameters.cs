/*
 * String constants naming the Vmd1 motion window parameters: group and template names, prefixes
 * for adding and identifying windows, per-window field names, and the two window type values.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1;

internal static class VapixParameters
{
    internal const string MotionDetectionGroup = "Motion";
    internal const string MotionDetectionTemplate = "motion";
    /// <summary>
    /// Differs from MotionDetectionIdPrefix only by the trailing dot, so the two are not
    /// interchangeable.
    /// </summary>
    internal const string MotionDetectionAddTemplate = "Motion.M.";
    internal const string MotionDetectionIdPrefix = "Motion.M";
    internal const string MotionDetectionNameParameter = "Name";

    internal const string MotionDetectionImageSourceParameter = "ImageSource";

    internal const string MotionDetectionLeftParameter = "Left";
    internal const string MotionDetectionRightParameter = "Right";
    internal const string MotionDetectionTopParameter = "Top";
    internal const string MotionDetectionBottomParameter = "Bottom";
    internal const string MotionDetectionWindowTypeParameter = "WindowType";

    internal const string MotionDetectionSensitivityParameter =
        "Sensitivity";

    internal const string MotionDetectionHistoryParameter = "History";
    internal const string MotionDetectionObjectSizeParameter = "ObjectSize";

    /// <summary>
    /// The WindowType values are lowercase, unlike the capitalized field names above.
    /// </summary>
    internal const string MotionDetectionWindowTypeIncludeValue =
        "include";

    internal const string MotionDetectionWindowTypeExcludeValue =
        "exclude";
}

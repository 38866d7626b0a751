/*
 * Sensitivity choices for Vmd1, with Custom next to the four named presets.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1;

internal enum MotionDetectionSensitivity
{
    Low,
    Medium,
    High,
    VeryHigh,
    Custom
}

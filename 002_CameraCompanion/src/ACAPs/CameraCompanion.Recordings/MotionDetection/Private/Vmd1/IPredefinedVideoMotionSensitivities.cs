/*
 * Exposes four fixed VideoMotionSensitivity presets, named like the non-Custom members of
 * MotionDetectionSensitivity.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1;

internal interface IPredefinedVideoMotionSensitivities
{
    VideoMotionSensitivity Low { get; }
    VideoMotionSensitivity Medium { get; }
    VideoMotionSensitivity High { get; }
    VideoMotionSensitivity VeryHigh { get; }
}

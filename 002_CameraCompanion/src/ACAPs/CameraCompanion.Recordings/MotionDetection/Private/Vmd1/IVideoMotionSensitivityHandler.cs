/*
 * Converts in both directions between a MotionDetectionSensitivity choice and a
 * VideoMotionSensitivity. A Vmd1 motion detection window is passed in both directions.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1;

internal interface IVideoMotionSensitivityHandler
{
    VideoMotionSensitivity GetVideoMotionSensitivity(
        MotionDetectionSensitivity sensitivity,
        MotionDetection.Vmd1.MotionDetectionWindow window
    );

    MotionDetectionSensitivity GetMotionDetectionSensitivity(MotionDetection.Vmd1.MotionDetectionWindow window);
}

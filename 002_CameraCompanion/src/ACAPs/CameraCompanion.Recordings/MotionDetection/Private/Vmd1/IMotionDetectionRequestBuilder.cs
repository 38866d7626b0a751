/*
 * Builds name-value parameter collections from a Vmd1 motion detection window: one collection for
 * adding the window's parameters and one for setting an existing window.
 */
using System.Collections.Specialized;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1;

internal interface IMotionDetectionRequestBuilder
{
    NameValueCollection MakeAddMotionDetectionWindowParametersRequest(
        MotionDetection.Vmd1.MotionDetectionWindow window
    );

    NameValueCollection MakeSetMotionDetectionWindowRequest(
        MotionDetection.Vmd1.MotionDetectionWindow motionDetectionWindow
    );
}

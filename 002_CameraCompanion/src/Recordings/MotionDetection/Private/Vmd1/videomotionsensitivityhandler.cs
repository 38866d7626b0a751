/*
 * Translates between a named sensitivity level and the object size, history and sensitivity
 * numbers behind it. In one direction, a named level selects a predefined preset, while Custom or
 * any unknown value builds one from the include window's own numbers. In the other direction, a
 * window's numbers are compared against the static preset list, and Custom is returned when
 * nothing matches.
 */
using System.Linq;
using CameraCompanion.Recordings.MotionDetection.Vmd1;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal class VideoMotionSensitivityHandler : IVideoMotionSensitivityHandler
    {
        private readonly IPredefinedVideoMotionSensitivities predefinedVideoMotionSensitivities;

        public VideoMotionSensitivityHandler(IPredefinedVideoMotionSensitivities predefinedVideoMotionSensitivities)
        {
            this.predefinedVideoMotionSensitivities = predefinedVideoMotionSensitivities;
        }

        public VideoMotionSensitivity GetVideoMotionSensitivity(MotionDetectionSensitivity sensitivity,
            MotionDetectionWindow includeWindow)
        {
            VideoMotionSensitivity videoMotionSensitivity;

            switch (sensitivity)
            {
                case MotionDetectionSensitivity.Low:
                    videoMotionSensitivity = predefinedVideoMotionSensitivities.Low;
                    break;
                case MotionDetectionSensitivity.Medium:
                    videoMotionSensitivity = predefinedVideoMotionSensitivities.Medium;
                    break;
                case MotionDetectionSensitivity.High:
                    videoMotionSensitivity = predefinedVideoMotionSensitivities.High;
                    break;
                case MotionDetectionSensitivity.VeryHigh:
                    videoMotionSensitivity = predefinedVideoMotionSensitivities.VeryHigh;
                    break;
                case MotionDetectionSensitivity.Custom:
                    videoMotionSensitivity = new VideoMotionSensitivity(includeWindow.ObjectSize,
                        includeWindow.History, includeWindow.Sensitivity, MotionDetectionSensitivity.Custom);
                    break;
                // Unknown enum values are treated exactly like Custom.
                default:
                    videoMotionSensitivity = new VideoMotionSensitivity(includeWindow.ObjectSize,
                        includeWindow.History, includeWindow.Sensitivity, MotionDetectionSensitivity.Custom);
                    break;
            }

            return videoMotionSensitivity;
        }

        public MotionDetectionSensitivity GetMotionDetectionSensitivity(MotionDetectionWindow window)
        {
            var sensitivity = new VideoMotionSensitivity(window.ObjectSize,
                window.History, window.Sensitivity, MotionDetectionSensitivity.Custom);

            // Reads the static list, which stays null until some
            // PredefinedVideoMotionSensitivities instance has been constructed. Matching relies on
            // VideoMotionSensitivity.Equals against a probe labelled Custom.
            var levelList = PredefinedVideoMotionSensitivities.SensitivityLevels.Where(s => s.Equals(sensitivity));

            // Where is evaluated lazily, so Any and First each run the filter. The first match's
            // name is returned, or Custom when there is none.
            return levelList.Any() ? levelList.First().Name : MotionDetectionSensitivity.Custom;
        }
    }
}

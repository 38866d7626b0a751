/*
 * Builds four fixed sensitivity presets, Low through VeryHigh, each pairing three numbers with a
 * level, and exposes them as instance properties and as a static list that other code searches by
 * value.
 */
using System.Collections.Generic;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    internal class PredefinedVideoMotionSensitivities : IPredefinedVideoMotionSensitivities
    {
        public static IEnumerable<VideoMotionSensitivity> SensitivityLevels { get; private set; }

        public PredefinedVideoMotionSensitivities()
        {
            Low = new VideoMotionSensitivity(25, 60, 90, MotionDetectionSensitivity.Low);
            Medium = new VideoMotionSensitivity(19, 70, 90, MotionDetectionSensitivity.Medium);
            High = new VideoMotionSensitivity(12, 80, 90, MotionDetectionSensitivity.High);
            VeryHigh = new VideoMotionSensitivity(7, 90, 90, MotionDetectionSensitivity.VeryHigh);
            // Every construction reassigns this static list. It stays null until the first
            // instance is built, and each later instance replaces it with new objects built from
            // the same numbers.
            SensitivityLevels = new[] { Low, Medium, High, VeryHigh };
        }

        public VideoMotionSensitivity Low { get; private set; }
        public VideoMotionSensitivity Medium { get; private set; }
        public VideoMotionSensitivity High { get; private set; }
        public VideoMotionSensitivity VeryHigh { get; private set; }
    }
}

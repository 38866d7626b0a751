/*
 * Carries the frame rate a view model starts from, where 0 means unlimited, plus the fallback rate
 * it shows in that case. Values are set only by the constructor.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    internal class FrameRateViewModelParameters
    {
        public FrameRateViewModelParameters(int initialFrameRate, int defaultFrameRate)
        {
            InitialFrameRate = initialFrameRate;
            DefaultFrameRate = defaultFrameRate;
        }

        public int InitialFrameRate { get; private set; }

        public int DefaultFrameRate { get; private set; }
    }
}

/*
 * Carries a stream's current frame rate, where 0 means unlimited, and the default rate shown when
 * the current one is unlimited.
 */
namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.FrameRates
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

/*
 * Creates frame rate view models for the high and low streams, each seeded with the current frame
 * rate.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    internal interface IFrameRateViewModelFactory
    {
        IFrameRateViewModel CreateHighFrameRateViewModel(int currentFrameRate);

        IFrameRateViewModel CreateLowFrameRateViewModel(int currentFrameRate);
    }
}

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.FrameRates
{
    /// <summary>
    /// A factory for frame rates.
    /// </summary>
    internal interface IFrameRateViewModelFactory
    {
        /// <summary>
        /// Creates a new instance of a class implementing <see cref="IFrameRateViewModel"/>
        /// representing the high frame rate.
        /// </summary>
        /// <param name="currentFrameRate">The current frame rate.</param>
        /// <returns>A high frame rate view model.</returns>
        IFrameRateViewModel CreateHighFrameRateViewModel(int currentFrameRate);

        /// <summary>
        /// Creates a new instance of a class implementing <see cref="IFrameRateViewModel"/>
        /// representing the low frame rate.
        /// </summary>
        /// <param name="currentFrameRate">The current frame rate.</param>
        /// <returns>A low frame rate view model.</returns>
        IFrameRateViewModel CreateLowFrameRateViewModel(int currentFrameRate);
    }
}

/*
 * Builds frame rate view models for the high and low stream profiles. Each create call pairs the
 * caller's current rate with that profile's default rate, fetched from the settings service at
 * call time, and hands the pair to the injected provider delegate, which does the actual
 * construction.
 */
using System;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.FrameRates
{
    internal class FrameRateViewModelFactory : IFrameRateViewModelFactory
    {
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        private readonly Func<FrameRateViewModelParameters, IFrameRateViewModel> frameRateViewModelProvider;

        public FrameRateViewModelFactory(IStreamProfileSettingsService streamProfileSettingsService,
                                         Func<FrameRateViewModelParameters, IFrameRateViewModel> frameRateViewModelProvider)
        {
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.frameRateViewModelProvider = frameRateViewModelProvider;
        }

        /// <summary>
        /// A current rate of 0 makes the resulting view model show the high default with the
        /// maximum flag set.
        /// </summary>
        public IFrameRateViewModel CreateHighFrameRateViewModel(int currentFrameRate)
        {
            var frameRateViewModelParameters = new FrameRateViewModelParameters(currentFrameRate, GetDefaultHighFrameRate());
            return frameRateViewModelProvider(frameRateViewModelParameters);
        }
        
        /// <summary>
        /// Same as the high variant, but with the low profile's default.
        /// </summary>
        public IFrameRateViewModel CreateLowFrameRateViewModel(int currentFrameRate)
        {
            var frameRateViewModelParameters = new FrameRateViewModelParameters(currentFrameRate, GetDefaultLowFrameRate());
            return frameRateViewModelProvider(frameRateViewModelParameters);
        }

        private int GetDefaultHighFrameRate()
        {
            return streamProfileSettingsService.GetDefaultHighStreamProfileFrameRate();
        }

        private int GetDefaultLowFrameRate()
        {
            return streamProfileSettingsService.GetDefaultLowStreamProfileFrameRate();
        }
    }
}

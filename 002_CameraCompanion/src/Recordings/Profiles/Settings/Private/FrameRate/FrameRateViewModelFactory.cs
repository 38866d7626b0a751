/*
 * Builds frame-rate view models for the high and low stream profiles. Each pairs the caller's
 * current rate with that profile's default rate, read from the settings service on every call. The
 * injected delegate does the actual construction.
 */
using System;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    internal class FrameRateViewModelFactory : IFrameRateViewModelFactory
    {
        private readonly IStreamProfileSettingsService streamProfileSettingsService;
        private readonly Func<FrameRateViewModelParameters, IFrameRateViewModel> frameRateViewModelProvider;

        public FrameRateViewModelFactory(IStreamProfileSettingsService streamProfileSettingsService, Func<FrameRateViewModelParameters, IFrameRateViewModel> frameRateViewModelProvider)
        {
            this.streamProfileSettingsService = streamProfileSettingsService;
            this.frameRateViewModelProvider = frameRateViewModelProvider;
        }
        
        /// <summary>
        /// A currentFrameRate of 0 makes the new view model start in unlimited mode, with the high
        /// default as its visible selection.
        /// </summary>
        public IFrameRateViewModel CreateHighFrameRateViewModel(int currentFrameRate)
        {
            return frameRateViewModelProvider.Invoke(new FrameRateViewModelParameters(currentFrameRate, GetDefaultHighFrameRate()));
        }

        public IFrameRateViewModel CreateLowFrameRateViewModel(int currentFrameRate)
        {
            return frameRateViewModelProvider.Invoke(new FrameRateViewModelParameters(currentFrameRate, GetDefaultLowFrameRate()));
        }

        /// <summary>
        /// The default is queried on every creation, not cached, so it tracks the settings
        /// service's current value.
        /// </summary>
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

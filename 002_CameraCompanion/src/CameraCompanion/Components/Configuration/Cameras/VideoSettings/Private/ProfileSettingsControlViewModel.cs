/*
 * Drives the high and low stream settings from the constructor parameters: two selectable
 * resolution lists, plus a frame rate, bitrate and storage estimate model for each stream. The low
 * list holds only low resolutions sharing the aspect ratio of the selected high resolution, and it
 * is rebuilt when a clicked high resolution changes that ratio. Clicked resolutions, and frame
 * rate changes seen after OnLoaded, push the stream's current resolution and frame rate to the
 * profile settings observer. OnUnloaded detaches the list handlers and completes that observer.
 * GetNewHighStreamProfile and GetNewLowStreamProfile turn the current selections into new profiles
 * based on the original ones.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;

using CameraCompanion.Components.Configuration.Cameras.RecordingProfiles;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.Bitrate;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.FrameRates;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo;
using CameraCompanion.Components.Reactive;

using JetBrains.Annotations;

using Services.Components.StreamingSessions;
using Services.Components.StreamProfiles;

#endregion

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    internal class ProfileSettingsControlViewModel : ViewModelBase, IProfileSettingsControlViewModel
    {
        [NotNull]
        private readonly IEnumerable<Resolution> supportedResolutions;

        [NotNull]
        private readonly IProfileSettingsObserver profileSettingsObserver;

        [NotNull]
        private readonly Func<Resolution, IResolutionViewModel> resolutionViewModelProvider;
        [NotNull]
        private readonly StreamProfile highStreamProfile;

        [NotNull]
        private readonly StreamProfile lowStreamProfile;

        /// <summary>
        /// The aspect ratio the low list was last built for. It starts as the stored high profile's
        /// ratio and is updated only after the low list has been rebuilt, which the fallback in
        /// UpdateLowResolutions relies on.
        /// </summary>
        private AspectRatio lastSelectedAspectRatio;

        public ProfileSettingsControlViewModel(ProfileSettingsControlViewModelParameters parameters, IProfileSettingsObserver profileSettingsObserver, IFrameRateViewModelFactory frameRateViewModelFactory, Func<Resolution, IResolutionViewModel> resolutionViewModelProvider, Func<VideoId, IBitrateViewModel> bitrateViewModelProvider, Func<VideoId, IStorageEstimateViewModel> storageEstimateProvider)
        {
            parameters.RequiresNotNull();
            this.profileSettingsObserver = profileSettingsObserver;
            this.resolutionViewModelProvider = resolutionViewModelProvider;

            HighResolutions = new SelectableCollection<IResolutionViewModel>();
            LowResolutions = new SelectableCollection<IResolutionViewModel>();

            supportedResolutions = parameters.SupportedResolutions;
            LowFrameRateViewModel = frameRateViewModelFactory.CreateLowFrameRateViewModel(parameters.LowStreamProfile.FrameRate);
            HighFrameRateViewModel = frameRateViewModelFactory.CreateHighFrameRateViewModel(parameters.HighStreamProfile.FrameRate);
            highStreamProfile = parameters.HighStreamProfile;
            lowStreamProfile = parameters.LowStreamProfile;

            HighBitrateViewModel = bitrateViewModelProvider(parameters.HighVideoId);
            LowBitrateViewModel = bitrateViewModelProvider(parameters.LowVideoId);

            HighStorageEstimateViewModel = storageEstimateProvider(parameters.HighVideoId);
            LowStorageEstimateViewModel = storageEstimateProvider(parameters.LowVideoId);

            HighResolutions.SelectionChanged += OnSelectedHighResolutionChanged;
            LowResolutions.SelectionChanged += OnSelectedLowResolutionChanged;

            // Runs last because it reads both stored profile fields set above. The handlers are
            // already attached, but they return early for any change whose Action is not Clicked.
            InitializeResolutions();
        }

        public SelectableCollection<IResolutionViewModel> HighResolutions { get; private set; }

        public SelectableCollection<IResolutionViewModel> LowResolutions { get; private set; }

        /// <summary>
        /// First throws InvalidOperationException when nothing is selected. InitializeResolutions
        /// selects an entry in each list, and UpdateLowResolutions selects one after every rebuild
        /// of the low list.
        /// </summary>
        public IResolutionViewModel SelectedHighResolution
        {
            get { return HighResolutions.First(resolution => resolution.IsSelected); }
        }

        public IResolutionViewModel SelectedLowResolution
        {
            get { return LowResolutions.First(resolution => resolution.IsSelected); }
        }

        public IFrameRateViewModel HighFrameRateViewModel { get { return Get<IFrameRateViewModel>(); } private set { Set(value); } }

        public IFrameRateViewModel LowFrameRateViewModel { get { return Get<IFrameRateViewModel>(); } private set { Set(value); } }

        public IBitrateViewModel HighBitrateViewModel { get { return Get<IBitrateViewModel>(); } private set { Set(value); } }

        public IBitrateViewModel LowBitrateViewModel { get { return Get<IBitrateViewModel>(); } private set { Set(value); } }

        public IStorageEstimateViewModel HighStorageEstimateViewModel { get { return Get<IStorageEstimateViewModel>(); } private set { Set(value); } }

        public IStorageEstimateViewModel LowStorageEstimateViewModel { get { return Get<IStorageEstimateViewModel>(); } private set { Set(value); } }

        /// <summary>
        /// Derived from the selected high resolution, so it changes as soon as a high resolution of
        /// another ratio is selected, while lastSelectedAspectRatio still holds the old ratio.
        /// </summary>
        private AspectRatio CurrentAspectRatio
        {
            get { return SelectedHighResolution.Resolution.AspectRatio; }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Each change of a stream's selected frame rate sends that stream's currently selected
            // resolution together with the frame rate read back through GetFrameRate.
            LowFrameRateViewModel.ToObservable(vm => vm.SelectedFrameRate)
                                 .Subscribe(
                                     frameRate =>
                                         {
                                             profileSettingsObserver.OnNext(new ProfileData(SelectedLowResolution.Resolution, LowFrameRateViewModel.GetFrameRate()));
                                         });

            HighFrameRateViewModel.ToObservable(vm => vm.SelectedFrameRate)
                                  .Subscribe(
                                      frameRate =>
                                          {
                                              profileSettingsObserver.OnNext(new ProfileData(SelectedHighResolution.Resolution, HighFrameRateViewModel.GetFrameRate()));
                                          });
        }

        public override void OnUnloaded()
        {
            // The handlers are removed before the observer is completed, so a later resolution
            // click cannot push ProfileData to a completed observer.
            HighResolutions.SelectionChanged -= OnSelectedHighResolutionChanged;
            LowResolutions.SelectionChanged -= OnSelectedLowResolutionChanged;

            profileSettingsObserver.OnCompleted();

            base.OnUnloaded();
        }

        public StreamProfile GetNewHighStreamProfile()
        {
            // Always starts from the profile given at construction, not from an earlier result.
            // The selected resolution and frame rate are passed to its WithQuality.
            var fromProfile = highStreamProfile;
            return CreateStreamProfile(fromProfile, SelectedHighResolution.Resolution, HighFrameRateViewModel.GetFrameRate());
        }

        public StreamProfile GetNewLowStreamProfile()
        {
            var fromProfile = lowStreamProfile;
            return CreateStreamProfile(fromProfile, SelectedLowResolution.Resolution, LowFrameRateViewModel.GetFrameRate());
        }


        private static StreamProfile CreateStreamProfile(StreamProfile streamProfile, Resolution resolution, int frameRate)
        {
            return streamProfile.WithQuality(resolution, frameRate);
        }

        private void OnSelectedHighResolutionChanged(object sender, SelectionStateChangedEventArgs e)
        {
            // Changes with any other Action are ignored, so only Clicked selections reach the
            // observer.
            if (e.Action != SelectionAction.Clicked)
            {
                return;
            }

            // The low list is rebuilt only when the ratio actually differs; a click from one 16:9
            // size to another keeps the low selection. The new ratio is recorded after the rebuild
            // so the fallback inside it still sees the old one.
            if (lastSelectedAspectRatio != CurrentAspectRatio)
            {
                UpdateLowResolutions();
                lastSelectedAspectRatio = CurrentAspectRatio;
            }

            profileSettingsObserver.OnNext(new ProfileData(SelectedHighResolution.Resolution, HighFrameRateViewModel.GetFrameRate()));
        }

        private void OnSelectedLowResolutionChanged(object sender, SelectionStateChangedEventArgs e)
        {
            if (e.Action != SelectionAction.Clicked)
            {
                return;
            }

            profileSettingsObserver.OnNext(new ProfileData(SelectedLowResolution.Resolution, LowFrameRateViewModel.GetFrameRate()));
        }

        private void InitializeResolutions()
        {
            // Set before AddLowResolutions, which filters by this field, so the initial low list
            // matches the stored high profile's ratio.
            lastSelectedAspectRatio = highStreamProfile.VideoResolution.AspectRatio;

            AddHighResolutions();
            // Selects the stored high profile's resolution, appending it to the list if no
            // supported entry equals it.
            SetSelectedResolution(HighResolutions, new HighResolution(highStreamProfile.VideoResolution));

            AddLowResolutions();
            SetSelectedResolution(LowResolutions, new LowResolution(lowStreamProfile.VideoResolution));
        }

        private void AddHighResolutions()
        {
            // Largest first, by width descending and then height, so 1920x1080 precedes 1280x960,
            // which precedes 1280x720.
            HighResolutions.AddRange(
                supportedResolutions.Where(resolution => resolution.IsHigh)
                    .OrderByDescending(resolution => resolution.Width)
                    .ThenByDescending(resolution => resolution.Height)
                    .Select(resolution => resolutionViewModelProvider(resolution)));
        }

        private void AddLowResolutions()
        {
            LowResolutions.AddRange(
                supportedResolutions.Where(resolution => resolution.IsLow)
                    .Where(resolution => resolution.AspectRatio == lastSelectedAspectRatio)
                    .OrderByDescending(resolution => resolution.Width)
                    .ThenByDescending(resolution => resolution.Height)
                    .Select(resolution => resolutionViewModelProvider(resolution)));
        }

        private void SetSelectedResolution(ICollection<IResolutionViewModel> resolutions, Resolution streamProfileResolution)
        {
            // Matches by Resolution.Equals. When nothing matches, a view model for the profile's
            // own resolution is appended after the sorted entries, so the current setting is still
            // listed and selected.
            var resolution = resolutions.FirstOrDefault(resolutionViewModel => resolutionViewModel.Resolution.Equals(streamProfileResolution));

            if (resolution == null)
            {
                resolution = resolutionViewModelProvider(streamProfileResolution);
                resolutions.Add(resolution);
            }

            resolution.IsSelected = true;
            // Refreshes bindings for derived properties such as SelectedHighResolution and
            // SelectedLowResolution, which raise no notification of their own.
            NotifyAllPropertiesChanged();
        }

        private void UpdateLowResolutions()
        {
            // Clearing drops the previous low selection; a new one is chosen below.
            LowResolutions.Clear();
            LowResolutions.AddRange(
                supportedResolutions.Where(resolution => resolution.IsLow)
                    .Where(resolution => resolution.AspectRatio == CurrentAspectRatio)
                    .OrderByDescending(resolution => resolution.Width)
                    .ThenByDescending(resolution => resolution.Height)
                    .Select(resolution => resolutionViewModelProvider(resolution)));
            // If no low resolution has the new ratio, the low list of the previous ratio is
            // restored, because lastSelectedAspectRatio has not been updated yet.
            if (!LowResolutions.Any())
            {
                AddLowResolutions();
            }
            
            // Picks the largest entry, since the list is sorted by descending width. First throws
            // if neither filter found any low resolution.
            LowResolutions.First().IsSelected = true;

            NotifyAllPropertiesChanged();
        }
    }
}

/*
 * Lets the user pick a resolution and frame rate for a high and a low stream profile, and keeps
 * the low list limited to the aspect ratio of the chosen high resolution. The constructor builds
 * the frame-rate, bitrate and storage-estimate view models, fills both resolution lists, selects
 * the resolutions of the current profiles, and only then subscribes to frame-rate changes. After
 * that, each new selection or frame-rate change sends a ProfileData with the matching resolution
 * and frame rate to the observer, which is completed when the view unloads.
 * GetNewHighStreamProfile and GetNewLowStreamProfile read the current selection to build new
 * profiles from the original ones.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using CameraCompanion.Media.StreamingSessions;
    using CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate;
    using CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate;
    using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;
    using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo;


    internal class ProfileSettingsControlViewModel : ViewModelBase, IProfileSettingsControlViewModel
    {
        private readonly IEnumerable<Resolution> supportedResolutions;
        private readonly IProfileSettingsObserver profileSettingsObserver;
        private readonly Func<Resolution, IResolutionViewModel> resolutionViewModelProvider;

        private readonly StreamProfile highStreamProfile;
        private readonly StreamProfile lowStreamProfile;

        /// <summary>
        /// Aspect ratio that the low list is filtered by. It starts as the high profile's ratio and
        /// is updated only after a high selection changes it.
        /// </summary>
        private AspectRatio lastSelectedAspectRatio;

        public SelectableCollection<IResolutionViewModel> HighResolutions { get; private set; }

        public SelectableCollection<IResolutionViewModel> LowResolutions { get; private set; }

        /// <summary>
        /// First throws InvalidOperationException when no item is selected, so this is only valid
        /// once InitializeResolutions has selected one.
        /// </summary>
        public IResolutionViewModel SelectedHighResolution
        {
            get { return HighResolutions.First(resolution => resolution.IsSelected); }
        }

        public IResolutionViewModel SelectedLowResolution
        {
            get { return LowResolutions.First(resolution => resolution.IsSelected); }
        }

        public IFrameRateViewModel HighFrameRateViewModel
        {
            get { return Get<IFrameRateViewModel>("HighFrameRateViewModel"); }
            private set { Set(value, "HighFrameRateViewModel"); }
        }

        public IFrameRateViewModel LowFrameRateViewModel
        {
            get { return Get<IFrameRateViewModel>("LowFrameRateViewModel"); }
            private set { Set(value, "LowFrameRateViewModel"); }
        }

        public IBitrateViewModel HighBitrateViewModel
        {
            get { return Get<IBitrateViewModel>("HighBitrateViewModel"); }
            private set { Set(value, "HighBitrateViewModel"); }
        }

        public IBitrateViewModel LowBitrateViewModel
        {
            get { return Get<IBitrateViewModel>("LowBitrateViewModel"); }
            private set { Set(value, "LowBitrateViewModel"); }
        }

        public IStorageEstimateViewModel HighStorageEstimateViewModel
        {
            get { return Get<IStorageEstimateViewModel>("HighStorageEstimateViewModel"); }
            private set { Set(value, "HighStorageEstimateViewModel"); }
        }

        public IStorageEstimateViewModel LowStorageEstimateViewModel
        {
            get { return Get<IStorageEstimateViewModel>("LowStorageEstimateViewModel"); }
            private set { Set(value, "LowStorageEstimateViewModel"); }
        }

        /// <summary>
        /// Derived from the selected high resolution, so it fails under the same condition as
        /// SelectedHighResolution.
        /// </summary>
        private AspectRatio CurrentAspectRatio
        {
            get { return SelectedHighResolution.Resolution.AspectRatio; }
        }

        public ProfileSettingsControlViewModel(
            ProfileSettingsControlViewModelParameters parameters,
            IProfileSettingsObserver profileSettingsObserver,
            IFrameRateViewModelFactory frameRateViewModelFactory,
            Func<Resolution, IResolutionViewModel> resolutionViewModelProvider,
            Func<VideoId, IBitrateViewModel> bitrateViewModelProvider,
            Func<VideoId, IStorageEstimateViewModel> storageEstimateProvider)
        {
            // Only parameters is null-checked; the other dependencies are used as given.
            Parameter.RequiresNotNull(parameters, "parameters");

            this.profileSettingsObserver = profileSettingsObserver;
            this.resolutionViewModelProvider = resolutionViewModelProvider;

            HighResolutions = new SelectableCollection<IResolutionViewModel>();
            LowResolutions = new SelectableCollection<IResolutionViewModel>();

            supportedResolutions = parameters.SupportedResolutions;

            // Both frame-rate view models start from the frame rates of the original profiles.
            LowFrameRateViewModel = frameRateViewModelFactory.CreateLowFrameRateViewModel(parameters.LowStreamProfile.FrameRate);
            HighFrameRateViewModel = frameRateViewModelFactory.CreateHighFrameRateViewModel(parameters.HighStreamProfile.FrameRate);

            highStreamProfile = parameters.HighStreamProfile;
            lowStreamProfile = parameters.LowStreamProfile;

            // Bitrate and storage-estimate view models are keyed by video id, not by stream
            // profile.
            HighBitrateViewModel = bitrateViewModelProvider(parameters.HighVideoId);
            LowBitrateViewModel = bitrateViewModelProvider(parameters.LowVideoId);

            HighStorageEstimateViewModel = storageEstimateProvider(parameters.HighVideoId);
            LowStorageEstimateViewModel = storageEstimateProvider(parameters.LowVideoId);

            HighResolutions.SelectionChanged += OnSelectedHighResolutionChanged;
            LowResolutions.SelectionChanged += OnSelectedLowResolutionChanged;

            // Must run after the profiles and supportedResolutions are stored, because it reads
            // both. The selection handlers are already attached at this point.
            InitializeResolutions();

            // These handlers fire on any property change of the frame-rate view model. They
            // republish the current resolution with GetFrameRate and do not use the
            // SelectedFrameRate value they are passed.
            LowFrameRateViewModel.PropertyChanged += (sender, e) => OnLowFrameRateChanged(LowFrameRateViewModel.SelectedFrameRate);
            HighFrameRateViewModel.PropertyChanged += (sender, e) => OnHighFrameRateChanged(HighFrameRateViewModel.SelectedFrameRate);
        }

        public override void OnUnloaded()
        {
            HighResolutions.SelectionChanged -= OnSelectedHighResolutionChanged;
            LowResolutions.SelectionChanged -= OnSelectedLowResolutionChanged;

            profileSettingsObserver.OnCompleted();

            base.OnUnloaded();
        }

        public StreamProfile GetNewHighStreamProfile()
        {
            return CreateStreamProfile(highStreamProfile, SelectedHighResolution.Resolution, HighFrameRateViewModel.GetFrameRate());
        }

        public StreamProfile GetNewLowStreamProfile()
        {
            return CreateStreamProfile(lowStreamProfile, SelectedLowResolution.Resolution, LowFrameRateViewModel.GetFrameRate());
        }

        /// <summary>
        /// Builds the result by calling WithQuality on the original profile with the chosen
        /// resolution and frame rate.
        /// </summary>
        private static StreamProfile CreateStreamProfile(StreamProfile streamProfile, Resolution resolution, int frameRate)
        {
            return streamProfile.WithQuality(resolution, frameRate);
        }

        private void OnSelectedHighResolutionChanged(object sender, SelectionStateChangedEventArgs e)
        {
            // Events with any action other than Selected are ignored.
            if (e.Action != SelectionAction.Selected)
            {
                return;
            }

            // The low list is rebuilt before lastSelectedAspectRatio is updated. This order
            // matters: if no low resolution matches the new ratio, the fallback in
            // UpdateLowResolutions refills the list using the previous ratio. For example,
            // switching from a 16:9 high to a 4:3 high fills the low list with 4:3 entries and
            // selects the widest one.
            if (lastSelectedAspectRatio != CurrentAspectRatio)
            {
                UpdateLowResolutions();

                lastSelectedAspectRatio = CurrentAspectRatio;
            }

            // Published on every high selection, after any rebuild of the low list.
            profileSettingsObserver.OnNext(new ProfileData(SelectedHighResolution.Resolution, HighFrameRateViewModel.GetFrameRate()));
        }

        private void OnSelectedLowResolutionChanged(object sender, SelectionStateChangedEventArgs e)
        {
            if (e.Action == SelectionAction.Selected)
            {
                profileSettingsObserver.OnNext(new ProfileData(SelectedLowResolution.Resolution, LowFrameRateViewModel.GetFrameRate()));
            }
        }

        private void InitializeResolutions()
        {
            // Set before AddLowResolutions runs, so the initial low list matches the high
            // profile's aspect ratio.
            lastSelectedAspectRatio = highStreamProfile.VideoResolution.AspectRatio;

            AddHighResolutions();
            SetSelectedResolution(HighResolutions, new HighResolution(highStreamProfile.VideoResolution));

            AddLowResolutions();
            // If the low profile's resolution is not among the filtered entries, for example
            // because its aspect ratio differs, SetSelectedResolution appends it to the end of the
            // list.
            SetSelectedResolution(LowResolutions, new LowResolution(lowStreamProfile.VideoResolution));
        }

        private void AddHighResolutions()
        {
            // Widest first, and entries of equal width are ordered by the taller height first; for
            // example, 1920x1080 comes before 1280x720.
            HighResolutions.AddRange(
                supportedResolutions
                    .Where(resolution => resolution.IsHigh)
                    .OrderByDescending(resolution => resolution.Width)
                    .ThenByDescending(resolution => resolution.Height)
                    .Select(resolution => resolutionViewModelProvider(resolution)));
        }

        private void AddLowResolutions()
        {
            LowResolutions.AddRange(supportedResolutions
                .Where(resolution => resolution.IsLow)
                .Where(resolution => resolution.AspectRatio == lastSelectedAspectRatio)
                .OrderByDescending(resolution => resolution.Width)
                .ThenByDescending(resolution => resolution.Height)
                .Select(resolution => resolutionViewModelProvider(resolution)));
        }

        /// <summary>
        /// Finds the entry equal to the profile's resolution. If there is none, it creates a view
        /// model for that resolution and appends it, so the current setting can always be selected.
        /// All properties are then announced as changed, so bindings to the Selected* properties
        /// refresh.
        /// </summary>
        private void SetSelectedResolution(ICollection<IResolutionViewModel> resolutions, Resolution streamProfileResolution)
        {
            var selectedResolution = resolutions
                .FirstOrDefault(resolution => resolution.Resolution.Equals(streamProfileResolution));

            if (selectedResolution == null)
            {
                selectedResolution = resolutionViewModelProvider(streamProfileResolution);
                resolutions.Add(selectedResolution);
            }

            selectedResolution.IsSelected = true;
            NotifyAllPropertiesChanged();
        }

        private void UpdateLowResolutions()
        {
            // Previous low entries are discarded, so the user's earlier low choice is not kept.
            LowResolutions.Clear();
            LowResolutions.AddRange(supportedResolutions
                .Where(resolution => resolution.IsLow)
                .Where(resolution => resolution.AspectRatio == CurrentAspectRatio)
                .OrderByDescending(resolution => resolution.Width)
                .ThenByDescending(resolution => resolution.Height)
                .Select(resolution => resolutionViewModelProvider(resolution)));

            // Fallback that uses lastSelectedAspectRatio, which still holds the previous ratio
            // when this is called from OnSelectedHighResolutionChanged.
            if (!LowResolutions.Any())
            {
                AddLowResolutions();
            }

            // Selects the widest entry. This requires at least one low resolution to be present
            // after the fallback, otherwise First throws.
            LowResolutions.First().IsSelected = true;
            NotifyAllPropertiesChanged();
        }

        private void OnLowFrameRateChanged(int frameRate)
        {
            profileSettingsObserver.OnNext(new ProfileData(SelectedLowResolution.Resolution, LowFrameRateViewModel.GetFrameRate()));
        }

        private void OnHighFrameRateChanged(int frameRate)
        {
            profileSettingsObserver.OnNext(new ProfileData(SelectedHighResolution.Resolution, HighFrameRateViewModel.GetFrameRate()));
        }
    }
}

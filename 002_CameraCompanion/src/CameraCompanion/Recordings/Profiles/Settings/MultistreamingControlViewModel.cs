/*
 * Holds two flags for a multistreaming control: whether multistreaming is on, and whether the
 * chosen high resolution is high enough for it. Both start from the construction parameters. Once
 * loaded, each profile setting whose resolution is high refreshes the second flag, while other
 * settings leave it as it was.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using System;
    using System.Reactive.Linq;
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;
    using Private.SplitVideo;

    internal class MultistreamingControlViewModel : ViewModelBase, IMultistreamingControlViewModel
    {
        private readonly IObservableProfileSettings observableProfileSettings;

        /// <summary>
        /// The settings source is stored without a null check and is only read once OnLoaded runs.
        /// </summary>
        public MultistreamingControlViewModel(
            MultistreamingControlViewModelParameters parameters,
            IObservableProfileSettings observableProfileSettings)
        {
            Parameter.RequiresNotNull(parameters);

            this.observableProfileSettings = observableProfileSettings;

            IsMultistreamingEnabled = parameters.IsMultistreamingEnabled;
            IsSelectedResolutionHighEnoughForMultistream = parameters.SelectedHighResolution.IsHighEnoughForMultistream;
        }

        public bool IsMultistreamingEnabled
        {
            get { return Get<bool>(nameof(IsMultistreamingEnabled)); }
            set { Set(value, nameof(IsMultistreamingEnabled)); }
        }

        public bool IsSelectedResolutionHighEnoughForMultistream
        {
            get { return Get<bool>(nameof(IsSelectedResolutionHighEnoughForMultistream)); }
            set { Set(value, nameof(IsSelectedResolutionHighEnoughForMultistream)); }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Settings whose resolution is not high are dropped, so switching to a low resolution
            // keeps the verdict from the last high resolution.
            this.observableProfileSettings
                .Where(profileData => profileData.Resolution.IsHigh)
                .Subscribe(profileData => NewHighResolutionSelected(profileData.Resolution));
        }

        private void NewHighResolutionSelected(Media.StreamProfiles.Resolutions.Resolution newHighResolution)
        {
            IsSelectedResolutionHighEnoughForMultistream = newHighResolution.IsHighEnoughForMultistream;
        }
    }
}

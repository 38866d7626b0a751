/*
 * Tracks whether multistreaming is on and whether the chosen high resolution allows it. The
 * constructor seeds both flags from the parameters, and OnLoaded then subscribes to profile
 * setting changes so that each newly chosen high resolution updates the second flag.
 */
using System;
using System.Reactive.Linq;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    internal class MultistreamingControlViewModel : ViewModelBase, IMultistreamingControlViewModel
    {
        private readonly IObservableProfileSettings observableProfileSettings;

        public MultistreamingControlViewModel(MultistreamingControlViewModelParameters parameters, IObservableProfileSettings observableProfileSettings)
        {
            Parameter.RequiresNotNull(parameters);

            this.observableProfileSettings = observableProfileSettings;

            IsMultistreamingEnabled = parameters.IsMultistreamingEnabled;
            // The resolution is not null here because the parameters constructor requires it.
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

            // Changes to a low resolution are ignored, so only the high profile's choice affects
            // the flag. The subscription is made on load rather than in the constructor, so the
            // seeded value stands until then.
            observableProfileSettings
                .Where(profileData => profileData.Resolution.IsHigh)
                .Subscribe(profileData => { NewHighResolutionSelected(profileData.Resolution); });
        }

        private void NewHighResolutionSelected(Resolution newHighResolution)
        {
            IsSelectedResolutionHighEnoughForMultistream = newHighResolution.IsHighEnoughForMultistream;
        }
    }
}

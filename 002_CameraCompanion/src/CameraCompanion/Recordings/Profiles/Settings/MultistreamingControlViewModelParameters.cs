/*
 * Carries the starting multistreaming state and the selected high resolution into the
 * multistreaming control's view model. The resolution must not be null, and both values are fixed
 * once constructed because their setters are private.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using Telvonex.Core.Contracts;
    using Media.StreamProfiles.Resolutions;

    internal class MultistreamingControlViewModelParameters
    {
        public MultistreamingControlViewModelParameters(bool isMultistreamingEnabled, Resolution selectedHighResolution)
        {
            Parameter.RequiresNotNull(selectedHighResolution);

            IsMultistreamingEnabled = isMultistreamingEnabled;
            SelectedHighResolution = selectedHighResolution;
        }

        public bool IsMultistreamingEnabled { get; private set; }

        public Resolution SelectedHighResolution { get; private set; }
    }
}

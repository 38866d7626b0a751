/*
 * Carries the initial multistreaming state and the selected high resolution into
 * MultistreamingControlViewModel; the constructor requires the resolution to be non-null.
 */
using Telvonex.Core.Contracts;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
    internal class MultistreamingControlViewModelParameters
    {
        public MultistreamingControlViewModelParameters(bool isMultistreamingEnabled,
                                                        Resolution selectedHighResolution)
        {
            Parameter.RequiresNotNull(selectedHighResolution);

            IsMultistreamingEnabled = isMultistreamingEnabled;
            SelectedHighResolution = selectedHighResolution;
        }

        public bool IsMultistreamingEnabled { get; private set; }
        public Resolution SelectedHighResolution { get; private set; }
    }
}

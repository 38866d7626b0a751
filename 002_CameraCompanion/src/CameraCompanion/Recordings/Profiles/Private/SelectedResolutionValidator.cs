/*
 * Validation rule that rejects a missing resolution selection and reports the empty-resolution
 * message.
 */
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Profiles.Private
{
    internal class SelectedResolutionValidator : IValidationRule
    {

        public string ErrorMessage => Resources.ContinuousProfileDialog_EmptyResolution;

        public bool Validate(object value)
        {
            // Fails for null, for any value that is not a ResolutionViewModel, and for the unknown
            // resolution placeholder.
            var resolutionViewModel = value as ResolutionViewModel;
            return resolutionViewModel != null && resolutionViewModel.Resolution != Resolution.UnknownResolution;
        }
    }
}

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    using System.Windows.Controls;

    using Telvonex.UI.Mvvm.Validation;

    using Components.Configuration.Cameras.RecordingProfiles;

    using Services.Components.StreamProfiles;

    /// <summary>
    /// Validates that a resolution has been selected.
    /// </summary>
    public class SelectedResolutionValidator : IValidationRule
    {
        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // This message is shown whenever Validate returns false.
                return Properties.Resources.ContinuousProfileDialog_EmptyResolution;
            }
        }

        /// <summary>
        /// Validates the selected resolution.
        /// </summary>
        /// <param name="value">To be validated.</param>
        /// <returns>True if OK, false otherwise.</returns>
        public bool Validate(object value)
        {
            // A null value or any other type becomes null here and fails validation.
            var resolution = value as ResolutionViewModel;
            // A view model holding UnknownResolution counts as no selection.
            return resolution != null && resolution.Resolution != Resolution.UnknownResolution;
        }
    }
}

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    using Telvonex.UI.Mvvm.Validation;

    using CameraCompanion.Properties;

    /// <summary>
    /// A validation rule that ensures that a schedule name is not null, empty, or whitespace.
    /// </summary>
    public class ScheduleNameValidator : IValidationRule
    {
        /// <inheritdoc />
        public string ErrorMessage => Resources.AddSchedule_EmptyName;

        /// <inheritdoc />
        public bool Validate(object value)
        {
            // Any non-string value becomes null and fails, the same as an empty or whitespace
            // name.
            var str = value as string;
            return !string.IsNullOrWhiteSpace(str);
        }
    }
}

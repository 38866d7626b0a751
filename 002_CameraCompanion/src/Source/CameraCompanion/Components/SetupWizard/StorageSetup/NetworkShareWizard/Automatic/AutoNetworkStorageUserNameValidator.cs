/*
 * Validation rule that accepts a value only if it is a string with at least one non-whitespace
 * character. Null, non-string, empty or blank values fail and report the empty-name message.
 */
using Telvonex.UI.Mvvm.Validation;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Automatic
{
    public class AutoNetworkStorageUserNameValidator : IValidationRule
    {
        public string ErrorMessage
        {
            get { return Properties.Resources.AddNetworkShare_EmptyName; }
        }

        public bool Validate(object value)
        {
            var username = value as string;

            return !string.IsNullOrWhiteSpace(username);
        }
    }
}

namespace CameraCompanion.Components.ContactInformation
{
    using System;
    using Telvonex.UI.Mvvm.Validation;
    using CameraCompanion.Properties;

    /// <summary>
    /// Ensures the dialog contains a company name before allowing the action to commit.
    /// </summary>
    public class ContactInformationValidator : IValidationRule
    {
        /// <summary>
        /// Both values are read through delegates, so validation sees the current values and not a
        /// snapshot taken at construction.
        /// </summary>
        private readonly Func<string> contactInformationDetails;
        private readonly Func<string> pictureName;

        /// <summary>
        /// Constructor for this ContactInformationValidator
        /// </summary>
        /// <param name="contactInformationDetails">delegate used to access contact information</param>
        /// <param name="pictureName">delegate used to access pictureName information</param>
        public ContactInformationValidator(Func<string> contactInformationDetails, Func<string> pictureName)
        {
            this.contactInformationDetails = contactInformationDetails;
            this.pictureName = pictureName;
        }

        /// <summary>Gets the error message to show on the generated error message.</summary>
        public string ErrorMessage
        {
            get { return Resources.AddEditContactInformation_NoCompanyName; }
        }

        /// <summary>Validates the given value, returning true if the value is valid. </summary>
        /// <param name="value">The value to validate.</param>
        public bool Validate(object value)
        {
            // Null casts to a null string and counts as blank. A value of any other type throws
            // InvalidCastException.
            var companyName = (string)value;

            // A company name is only required once details or a picture are present. The other two
            // use IsNullOrEmpty, so whitespace-only details still require a name.
            return !string.IsNullOrWhiteSpace(companyName) ||
                       (string.IsNullOrEmpty(contactInformationDetails()) &&
                        string.IsNullOrEmpty(pictureName()));
        }
    }
}

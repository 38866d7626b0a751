/*
 * Checks that a company name is given whenever contact details or a picture name exist; the other
 * two values are read through delegates at each validation.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using Telvonex.UI.Mvvm.Validation;
    using CameraCompanion.Properties;

    using System;

    internal class ContactInformationValidator : IValidationRule
    {
        private readonly Func<string> contactInformationDetails;
        private readonly Func<string> pictureName;

        public ContactInformationValidator(Func<string> contactInformationDetails, Func<string> pictureName)
        {
            this.contactInformationDetails = contactInformationDetails;
            this.pictureName = pictureName;
        }

        public string ErrorMessage => Resources.AddEditContactInformation_NoCompanyName;

        public bool Validate(object value)
        {
            var companyName = (string)value;
            // Blank name with empty details and picture passes; blank name with details "x" fails
            // and shows the no-company-name message.
            return !string.IsNullOrWhiteSpace(companyName) || 
                (string.IsNullOrEmpty(this.contactInformationDetails.Invoke()) && string.IsNullOrEmpty(this.pictureName.Invoke()));
        }
    }
}

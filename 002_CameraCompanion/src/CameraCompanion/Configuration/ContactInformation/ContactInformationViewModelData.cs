/*
 * Holds the three contact values as read-only properties that are set once in the constructor, so
 * an instance never changes afterwards.
 */
namespace CameraCompanion.Configuration.ContactInformation
{
    internal class ContactInformationViewModelData
    {
        /// <summary>
        /// Nothing is checked, so null or empty arguments are stored as given.
        /// </summary>
        public ContactInformationViewModelData(string companyName, string contactInformationDetails, string pictureFilePath)
        {
            CompanyName = companyName;
            ContactInformationDetails = contactInformationDetails;
            PictureFilePath = pictureFilePath;
        }

        public string CompanyName { get; }
        public string ContactInformationDetails { get; }
        public string PictureFilePath { get; }
    }
}

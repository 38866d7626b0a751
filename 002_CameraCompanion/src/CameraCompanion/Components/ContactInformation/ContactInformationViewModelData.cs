/*
 * Holds a company name, contact details and a picture file path set once by the constructor,
 * readable from outside but changeable only inside this class.
 */
namespace CameraCompanion.Components.ContactInformation
{
    internal class ContactInformationViewModelData
    {
        public ContactInformationViewModelData(string companyName, string contactInformationDetails, string pictureFilePath)
        {
            CompanyName = companyName;
            ContactInformationDetails = contactInformationDetails;
            PictureFilePath = pictureFilePath;
        }

        public string CompanyName { get; private set; }
        public string ContactInformationDetails { get; private set; }
        public string PictureFilePath { get; private set; }
    }
}

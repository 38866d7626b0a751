/*
 * Takes the application data folder path and passes it to three importers in turn, which give the
 * company name, the details and the picture path. It then writes one new contact information value
 * to the setting. Each importer is awaited before the next starts, and the setting is written only
 * after all three have returned, so a failing importer leaves the setting as it was. A null or
 * empty company name keeps the name already in the setting. Details and picture path always
 * replace the old values, even when they come back null or empty.
 */
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Common.Settings;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    /// <summary>
    /// Imports the company name, details and image that were placed in the application data folder into the contact information setting.
    /// </summary>
    internal class ContactInformationService : IContactInformationService
    {
        private readonly IContactInformationSetting contactInformationSetting;
        private readonly IApplicationDataPath applicationDataPath;
        private readonly ICompanyNameImporter companyNameImporter;
        private readonly ICompanyDetailsImporter companyDetailsImporter;
        private readonly ICompanyImageImporter companyImageImporter;

        public ContactInformationService(
            IContactInformationSetting contactInformationSetting,
            IApplicationDataPath applicationDataPath,
            ICompanyNameImporter companyNameImporter,
            ICompanyDetailsImporter companyDetailsImporter,
            ICompanyImageImporter companyImageImporter)
        {
            this.contactInformationSetting = contactInformationSetting;
            this.applicationDataPath = applicationDataPath;
            this.companyNameImporter = companyNameImporter;
            this.companyDetailsImporter = companyDetailsImporter;
            this.companyImageImporter = companyImageImporter;
        }

        public async Task ImportContactInformationAsync()
        {
            var folder = applicationDataPath.Value;
            Log.Info("Import contact information from {0}", folder);

            // The three imports run one after another and never concurrently, all from the same
            // folder.
            var companyName = await companyNameImporter.GetCompanyNameAsync(folder);
            var details = await companyDetailsImporter.GetCompanyDetailsAsync(folder);
            var picture = await companyImageImporter.GetCompanyImageAsync(folder);

            // The old value is read for the name fallback before it is replaced. For example, if
            // the name importer gives null and the setting holds a name, that name is kept while
            // the details are overwritten.
            contactInformationSetting.Value = new ContactInformationSerializable
            {
                CompanyName = string.IsNullOrEmpty(companyName) ? contactInformationSetting.Value.CompanyName : companyName,
                ContactInformationDetails = details,
                PictureFilePath = picture
            };
        }
    }
}

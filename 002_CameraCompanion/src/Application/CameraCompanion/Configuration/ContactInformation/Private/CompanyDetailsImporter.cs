/*
 * Imports the free-text company details from Details.txt in a given folder, and falls back to the
 * stored contact-information setting when nothing can be imported. The file is found through the
 * file-system wrapper and read up to a byte cap. It is then checked for blank or malformed content
 * with the validator and cut to a maximum length. Whether accepted or rejected, the file is
 * renamed away from the searched-for name. Read or access failures are logged and also lead to the
 * stored setting.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Common.FileSystem;
using Common.Settings;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal class CompanyDetailsImporter : ICompanyDetailsImporter
    {
        private const string CompanyDetailsFileName = "Details.txt";
        private const string SavedCompanyDetailsFileName = "Details_Saved.txt";
        private const string InvalidCompanyDetailsFileName = "Details_Invalid.txt";
        /// <summary>
        /// Byte cap handed to ReadFileAsync; the 550-character limit is applied afterwards to the
        /// decoded string.
        /// </summary>
        private const int MaxBytesToRead = 2200;
        private const int CompanyDetailsMaxLength = 550;

        private readonly IContactInformationSetting contactInformationSetting;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IContactContentValidator contactContentValidator;

        public CompanyDetailsImporter(IContactInformationSetting contactInformationSetting, IFileSystemOperations fileSystemOperations, IContactContentValidator contactContentValidator)
        {
            this.contactInformationSetting = contactInformationSetting;
            this.fileSystemOperations = fileSystemOperations;
            this.contactContentValidator = contactContentValidator;
        }

        /// <summary>
        /// Returns the imported text only on success; a missing, blank, invalid or unreadable file
        /// yields the ContactInformationDetails already held by the setting.
        /// </summary>
        public async Task<string> GetCompanyDetailsAsync(string folder)
        {
            // Used only in the warning messages; the file actually read is the one returned by the
            // enumeration.
            var filename = Path.Combine(folder, CompanyDetailsFileName);
            try
            {
                var file = fileSystemOperations.EnumerateFiles(folder, CompanyDetailsFileName).FirstOrDefault();
                if (file != null)
                {
                    var companyDetails = await fileSystemOperations.ReadFileAsync(file, MaxBytesToRead);
                    
                    // Whitespace-only or malformed content is moved to the invalid name, and
                    // control then falls through to the stored setting.
                    if (string.IsNullOrWhiteSpace(companyDetails) || !contactContentValidator.IsValidContent(companyDetails))
                    {
                        await fileSystemOperations.RenameFileAsync(file, InvalidCompanyDetailsFileName);
                    }
                    else
                    {
                        // Example: 700 decoded characters are cut to the first 550, while text of
                        // 550 characters or fewer is kept whole.
                        if (companyDetails.Length > CompanyDetailsMaxLength)
                        {
                            companyDetails = companyDetails.Remove(CompanyDetailsMaxLength);
                        }

                        await fileSystemOperations.RenameFileAsync(file, SavedCompanyDetailsFileName);
                        Log.Info("Importing company details");
                        return companyDetails;
                    }
                }
            }
            catch (IOException)
            {
                Log.Warn("Could not read file {0}", filename);
            }
            catch (UnauthorizedAccessException)
            {
                Log.Warn("Could not access file {0}", filename);
            }
            Log.Info("No import of company details");
            return contactInformationSetting.Value.ContactInformationDetails;
        }
    }
}

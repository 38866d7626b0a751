/*
 * Imports a company name from CompanyName.txt in a given folder and returns it as a single-line
 * string, or an empty string when nothing usable is found. The folder must not be blank. The file
 * is read up to a byte cap and rejected if it is blank, malformed according to the validator, or
 * only a UTF-8 byte order mark. Otherwise its whitespace is collapsed and it is cut to 64
 * characters. Either way the file is renamed to a saved or invalid name, and IO or access failures
 * are logged and give the empty result.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Common.FileSystem;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal class CompanyNameImporter : ICompanyNameImporter
    {
        private const string CompanyNameFileName = "CompanyName.txt";
        private const string InvalidCompanyNameFileName = "CompanyName_Invalid.txt";
        private const string SavedCompanyNameFileName = "CompanyName_Saved.txt";
        private const int MaxBytesToRead = 256;
        private const int CompanyNameMaxLength = 64;
        
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IContactContentValidator contactContentValidator;

        public CompanyNameImporter(IFileSystemOperations fileSystemOperations, IContactContentValidator contactContentValidator)
        {
            this.fileSystemOperations = fileSystemOperations;
            this.contactContentValidator = contactContentValidator;
        }

        public async Task<string> GetCompanyNameAsync(string folder)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folder);
            var filename = Path.Combine(folder, CompanyNameFileName);
            try
            {
                var file = fileSystemOperations.EnumerateFiles(folder, CompanyNameFileName).FirstOrDefault();
                if (file != null)
                {
                    // Some text editors inserts a byte order mark encoded as unicode (UTF8) BOM + 1 byte for a letter like an 'N'.
                    // If a file have an exactly 1 in length string, we can not know which letter ist is.
                    // Therefore we ignore the company name if file does only have a BOM in it.
                    var companyName = await fileSystemOperations.ReadFileAsync(file, MaxBytesToRead);
                    // Decoding the UTF-8 preamble bytes gives the BOM as text, so it can be
                    // compared with the start of the decoded content.
                    var utfBom = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());

                    // Example: a file holding the BOM and a newline trims to the one-character BOM
                    // and is rejected, while the BOM followed by "AB" passes this check.
                    if (string.IsNullOrWhiteSpace(companyName) || !contactContentValidator.IsValidContent(companyName) ||
                        (companyName.StartsWith(utfBom) && companyName.Trim().Length == 1))
                    {
                        await fileSystemOperations.RenameFileAsync(file, InvalidCompanyNameFileName);
                    }
                    else
                    {
                        // Runs of any whitespace, including line breaks, become one space, so
                        // "Acme\r\n  Ltd" becomes "Acme Ltd"; leading or trailing runs are reduced
                        // to a space, not removed.
                        companyName = Regex.Replace(companyName, @"\s+", " ");
                        // The 64-character limit applies after collapsing, so whitespace runs no
                        // longer count toward it.
                        if (companyName.Length > CompanyNameMaxLength)
                        {
                            companyName = companyName.Remove(CompanyNameMaxLength);
                        }

                        await fileSystemOperations.RenameFileAsync(file, Path.Combine(folder, SavedCompanyNameFileName));
                        Log.Info("Importing company name");
                        return companyName;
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
            Log.Info("No import of company name");
            // The fallback here is an empty string rather than a stored setting, unlike the
            // details and image importers.
            return string.Empty;
        }
    }
}

/*
 * Imports a company picture named Image with a supported extension from a folder into the
 * application data folder and returns its new path, or the stored picture path when nothing is
 * imported. Candidates are first filtered by the extensions of the installed GDI+ image encoders
 * and then decoded by the image verifier; the first file that passes is used. The previously
 * stored picture is deleted, the candidate is copied as ContactInfoPicture with the same
 * extension, and the source is renamed so that it no longer matches the Image.* pattern. IO and
 * access errors are logged and yield the stored path.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Common.FileSystem;
using Common.Settings;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal class CompanyImageImporter : ICompanyImageImporter
    {
        private const string CompanyImageFileName = "Image";
        private const string SavedCompanyImageFileName = "Image_Saved";
        private const string ContactInformationImageFileName = "ContactInfoPicture";
        private const char ImageFileExtensionSeparator = ';';
        private const string ImageFileExtensionNotUsedCharacter = "*";
        private readonly IContactInformationSetting contactInformationSetting;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IImageVerifierService imageVerifierService;
        private readonly IApplicationDataPath applicationDataPath;

        public CompanyImageImporter(IContactInformationSetting contactInformationSetting,
            IFileSystemOperations fileSystemOperations, IImageVerifierService imageVerifierService,
            IApplicationDataPath applicationDataPath)
        {
            this.contactInformationSetting = contactInformationSetting;
            this.fileSystemOperations = fileSystemOperations;
            this.imageVerifierService = imageVerifierService;
            this.applicationDataPath = applicationDataPath;
        }

        /// <summary>
        ///     Copy company image to applicationDataPath
        /// </summary>
        /// <returns>Copied company image path</returns>
        public async Task<string> GetCompanyImageAsync(string contactInformationFolder)
        {
            var imageFile = GetValidImageFile(contactInformationFolder);
            if (imageFile != null)
            {
                // Example: Image.PNG becomes Image_Saved.PNG in the source folder and is copied to
                // ContactInfoPicture.PNG under the application data path.
                var savedFilename = SavedCompanyImageFileName + Path.GetExtension(imageFile);
                var destinationFilename = Path.Combine(applicationDataPath.Value, ContactInformationImageFileName + Path.GetExtension(imageFile));

                try
                {
                    // The old picture is removed first because its extension may differ from the
                    // new one, and the overwriting copy below would then leave it behind.
                    if (!string.IsNullOrWhiteSpace(contactInformationSetting.Value.PictureFilePath))
                    {
                        fileSystemOperations.DeleteFile(contactInformationSetting.Value.PictureFilePath);
                    }

                    // Overwrite is enabled so that a picture with the same extension from an
                    // earlier import is replaced.
                    await fileSystemOperations.CopyFileAsync(imageFile, destinationFilename, true);
                    await fileSystemOperations.RenameFileAsync(imageFile, savedFilename);
                    Log.Info("Company image imported.");
                    return destinationFilename;
                }
                catch (IOException)
                {
                    Log.Warn("Could not read file {0}", imageFile);
                }
                catch (UnauthorizedAccessException)
                {
                    Log.Warn("Could not access file {0}", imageFile);
                }
            }

            Log.Info("Company image not imported.");
            return contactInformationSetting.Value.PictureFilePath;
        }

        private string GetValidImageFile(string folder)
        {
            // Image.* matches any extension, so unsupported ones are dropped before decoding;
            // Where and FirstOrDefault are lazy, so verification stops at the first file that
            // decodes.
            var files = fileSystemOperations.EnumerateFiles(folder, CompanyImageFileName + ".*").Where(IsCorrectExtension);
            return files.FirstOrDefault(file => imageVerifierService.IsImageFile(file));
        }

        private static bool IsCorrectExtension(string file)
        {
            // Path.GetExtension includes the dot, matching the dotted entries, and the
            // case-insensitive comparison lets .png match .PNG.
            return GetSupportedExtensions().Any(ext => string.Equals(Path.GetExtension(file), ext, System.StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<string> GetSupportedExtensions()
        {
            var extensions = new List<string>();
            foreach (ImageCodecInfo encoders in ImageCodecInfo.GetImageEncoders())
            {
                // Encoder lists look like "*.JPG;*.JPEG;*.JPE;*.JFIF"; removing "*" and splitting
                // on ';' yields ".JPG", ".JPEG", ".JPE" and ".JFIF".
                foreach (string filenameExtension in encoders.FilenameExtension.Replace(ImageFileExtensionNotUsedCharacter, string.Empty)
                    .Split(ImageFileExtensionSeparator))
                {
                    extensions.Add(filenameExtension);
                }
            }
            return extensions;
        }
    }
}

/*
 * Removes every character that Path reports as invalid in file names or paths, plus '=', from a
 * file name, and prefixes the default site name when nothing of the site name remains.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CameraCompanion.Properties;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal static class ConfigurationSheetControlViewModelHelper
    {
        public static string RemoveInvalidCharacters(string fileName, string fileNameTemplate)
        {
            List<char> allInvalidCharacters = new List<char>(Path.GetInvalidFileNameChars());
            allInvalidCharacters.AddRange(Path.GetInvalidPathChars());
            allInvalidCharacters.Add('=');

            foreach (var invalidChar in allInvalidCharacters)
            {
                fileName = fileName.Replace(invalidChar.ToString(), string.Empty);
            }

            // For example, a site named "//" gives ".pdf", which equals the template formatted
            // with an empty string, so the result becomes the default site name followed by
            // ".pdf".
            return fileName.Equals(string.Format(CultureInfo.InvariantCulture, fileNameTemplate, string.Empty))
                ? Resources.Default_CameraCompanion_Site_Name + fileName
                : fileName;
        }
    }
}

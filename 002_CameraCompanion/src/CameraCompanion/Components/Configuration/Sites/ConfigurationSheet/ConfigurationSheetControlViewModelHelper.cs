/*
 * Cleans a proposed file name by removing every character that is invalid in file names or paths,
 * and also '='. If only the template's fixed text remains, the default site name is put in front
 * of it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CameraCompanion.Components.Configuration.Sites.ConfigurationSheet
{
    public static class ConfigurationSheetControlViewModelHelper
    {
        public static string RemoveInvalidCharacters(string fileName, string fileNameTemplate)
        {

            var invalidChars = new List<char>(Path.GetInvalidFileNameChars());
            invalidChars.AddRange(Path.GetInvalidPathChars());
            invalidChars.Add('=');

            foreach (var invalidChar in invalidChars)
            {
                fileName = fileName.Replace(invalidChar.ToString(), string.Empty);
            }

            // With the ".pdf" template, an empty or fully stripped site name leaves ".pdf".
            // Formatting the template with an empty string gives that same text, so the prefix is
            // added.
            if (fileName.Equals(String.Format(CultureInfo.InvariantCulture, fileNameTemplate, string.Empty)))
            {
                return Properties.Resources.Default_CameraCompanion_Site_Name +fileName;
            }
            return fileName;
        }
    }
}

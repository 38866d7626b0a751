/*
 * Suggests a site name that is not yet taken, and takes a site name from a file name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Sites.Private
{
    internal class SiteNameHelper : ISiteNameHelper
    {
        public string SuggestNewName(string siteName, IEnumerable<string> currentSiteNames)
        {
            var names = new HashSet<string>(currentSiteNames, StringComparer.CurrentCultureIgnoreCase);
            var name = siteName;
            // The comparison ignores case under the current culture. With "Lab" and "lab (2)"
            // taken, "Lab" is tried, then "Lab (2)", and the result is "Lab (3)".
            for (var number = 2; names.Contains(name); number++)
            {
                name = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", siteName, number);
            }

            return name;
        }

        public string GetSiteNameFromFileName(string fileName)
        {
            // Drops the folder and the extension, so "C:\sites\Lab.site" gives "Lab".
            return Path.GetFileNameWithoutExtension(fileName);
        }
    }
}

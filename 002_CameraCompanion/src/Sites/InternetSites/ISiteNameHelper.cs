/*
 * Declares two string helpers: suggesting a new site name given the names in use, and deriving a
 * name from a file name.
 */
using System.Collections.Generic;

namespace CameraCompanion.Sites.InternetSites
{
    public interface ISiteNameHelper
    {
        string SuggestNewName(string siteName, IEnumerable<string> currentSiteNames);

        string GetSiteNameFromFileName(string fileName);
    }
}

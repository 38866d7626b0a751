/*
 * Imports a site file as a new site that becomes the current site. It reads the file, rejects
 * files it cannot read or whose major version differs from the program's, picks the site name, and
 * then adds the file's cameras to the new current site. If the user chooses to replace, same-named
 * sites are removed first; otherwise a name already in use is swapped for a suggested new one. The
 * imported cameras have no credentials yet.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using Telvonex.Core.Logging;

namespace CameraCompanion.Sites.Import.Private
{
    /// <summary>
    /// Imports a site file as a new current site holding the file's cameras. The site takes the name suggested, or,
    /// when another site has it and is not to be replaced, a new name made from it. Its password is set when the
    /// user first logs in to it.
    /// </summary>
    internal class ImportSiteService : IImportSiteService
    {
        private readonly ISiteFileReader siteFileReader;
        private readonly IAccsFileVersion accsFileVersion;
        private readonly ISiteService siteService;
        private readonly IAddCameraService addCameraService;

        public ImportSiteService(ISiteFileReader siteFileReader, IAccsFileVersion accsFileVersion, ISiteService siteService, IAddCameraService addCameraService)
        {
            this.siteFileReader = siteFileReader;
            this.accsFileVersion = accsFileVersion;
            this.siteService = siteService;
            this.addCameraService = addCameraService;
        }

        public async Task<ImportResult> ImportSiteAsync(string path, bool replaceIfExisting, string suggestedSiteName)
        {
            Log.Info("Importing site file {0} as {1}, replacing a site of that name: {2}", path, suggestedSiteName, replaceIfExisting);
            SiteInfo siteInfo;
            try
            {
                siteInfo = await siteFileReader.ReadFileAsync(path).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is FormatException)
            {
                // Only read, access and format errors become ImportFailed; any other exception
                // reaches the caller. After ConfigureAwait(false), the rest of this method may run
                // on a thread-pool thread.
                Log.Warn("Could not read site file {0}: {1}", path, ex.Message);
                return ImportResult.ImportFailed;
            }

            // The reader returns an empty camera list for another major version. Checking here
            // turns that into its own result instead of an empty site.
            if (siteInfo.FileVersion.Major != accsFileVersion.Value.Major)
            {
                return ImportResult.UnreadableFileVersion;
            }

            var siteName = suggestedSiteName;
            if (replaceIfExisting)
            {
                // The matching sites are copied to a list before any is removed, so RemoveSite
                // does not run while Sites is being enumerated. Every site with that name is
                // removed, not just the first.
                foreach (var site in siteService.Sites.Where(site => IsSameName(site.Name, suggestedSiteName)).ToList())
                {
                    Log.Info("Replacing site {0}", site.Id);
                    siteService.RemoveSite(site.Id);
                }
            }
            else if (IsSiteNameUsedByAnySite(suggestedSiteName))
            {
                // The suggested name is taken as a base for the new name.
                siteName = siteService.SuggestNewSiteName(suggestedSiteName);
            }

            // AddCameras is given no site, so it runs only after the new site has become current,
            // so that the cameras land in it.
            siteService.AddNewCurrentSite(siteName);
            addCameraService.AddCameras(siteInfo.Cameras.Select(ToAddableCamera).ToList());
            Log.Info("Imported site {0} with {1} cameras", siteName, siteInfo.Cameras.Count);
            return ImportResult.Successful;
        }

        public bool IsSiteNameUsedByAnySite(string name)
        {
            return siteService.Sites.Any(site => IsSameName(site.Name, name));
        }

        private static bool IsSameName(string siteName, string name)
        {
            // Names are compared ignoring case under the current culture, so "Office" and "office"
            // count as the same name.
            return string.Equals(siteName, name, StringComparison.CurrentCultureIgnoreCase);
        }

        private static AddableCamera ToAddableCamera(ExportCamera camera)
        {
            // The site file holds no credentials, so every camera starts with an empty
            // NetworkCredential.
            return new AddableCamera(camera.Name, camera.Address, camera.Port, camera.SerialNumber, new NetworkCredential(), camera.VideoSourceIndex, camera.Address);
        }
    }
}

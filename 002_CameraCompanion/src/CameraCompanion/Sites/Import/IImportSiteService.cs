/*
 * Imports a site from a path, optionally replacing an existing site and using a suggested name,
 * and checks whether a name is already in use. ImportResult separates a failed import from a
 * success and from an unreadable file version.
 */
namespace CameraCompanion.Sites.Import
{
    using System.Threading.Tasks;

    public interface IImportSiteService
    {
        Task<ImportResult> ImportSiteAsync(string path, bool replaceIfExisting, string suggestedSiteName);
        bool IsSiteNameUsedByAnySite(string name);
    }

    public enum ImportResult
    {
        ImportFailed,
        Successful,
        UnreadableFileVersion
    }
}

/*
 * Exports a site to the named file, asynchronously.
 */
namespace CameraCompanion.Sites.Export.Private
{
    using System.Threading.Tasks;

    internal interface ISiteExportService
    {
        Task ExportSiteToFileAsync(string fileName);
    }
}

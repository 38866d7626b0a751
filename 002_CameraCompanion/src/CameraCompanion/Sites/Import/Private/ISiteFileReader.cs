/*
 * Reads the site file at a path into SiteInfo, asynchronously.
 */
namespace CameraCompanion.Sites.Import.Private
{
    using System.Threading.Tasks;

    internal interface ISiteFileReader
    {
        Task<SiteInfo> ReadFileAsync(string path);
    }
}

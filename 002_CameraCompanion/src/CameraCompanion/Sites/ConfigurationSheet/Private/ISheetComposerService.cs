/*
 * Writes a configuration sheet for SiteSheetData to a file path.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    using System.Threading.Tasks;

    internal interface ISheetComposerService
    {
        Task CreateConfigurationSheetAsync(string filePath, SiteSheetData siteSheetData);
    }
}

/*
 * Two steps for a configuration sheet: gather configuration data for each camera, which can be
 * cancelled, then write the sheet to a file path from that data.
 */
namespace CameraCompanion.Sites.ConfigurationSheet
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Cameras;

    using Private;

    public interface IConfigurationSheetService
    {
        Task<IEnumerable<CameraConfigurationData>> GetConfigurationDataAsync(CancellationToken token);

        Task CreateConfigurationSheetAsync(
            string filePath,
            IEnumerable<CameraConfigurationData> configurationData);
    }
}

/*
 * Collects configuration data for every known camera concurrently and writes chosen data out as a
 * sheet file. GetConfigurationDataAsync starts one sequence call per camera and waits for all of
 * them. CreateConfigurationSheetAsync turns the supplied data into sheet data and passes it, with
 * the path, to the composer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class ConfigurationSheetService : IConfigurationSheetService
    {
        private readonly ICameraService cameraService;
        private readonly IConfigurationSheetSequence configurationSheetSequence;
        private readonly IConfigurationSheetBuilder configurationSheetBuilder;
        private readonly ISheetComposerService sheetComposerService;

        public ConfigurationSheetService(ICameraService cameraService, IConfigurationSheetSequence configurationSheetSequence, IConfigurationSheetBuilder configurationSheetBuilder, ISheetComposerService sheetComposerService)
        {
            this.cameraService = cameraService;
            this.configurationSheetSequence = configurationSheetSequence;
            this.configurationSheetBuilder = configurationSheetBuilder;
            this.sheetComposerService = sheetComposerService;
        }

        public async Task<IEnumerable<CameraConfigurationData>> GetConfigurationDataAsync(CancellationToken token)
        {
            // Results keep the order of cameraService.Cameras. Failures that the sequence does not
            // catch make this await rethrow once every camera has finished.
            var configurationData = await Task.WhenAll(cameraService.Cameras.Select(camera => configurationSheetSequence.GetCameraConfigurationDataAsync(camera, token)));
            return configurationData;
        }

        public async Task CreateConfigurationSheetAsync(string filePath, IEnumerable<CameraConfigurationData> configurationData)
        {
            // The builder works only on the data passed in, so the sheet reflects what the caller
            // fetched earlier, not a new read.
            var configurationSheetData = configurationSheetBuilder.BuildSiteSheetData(configurationData);
            await sheetComposerService.CreateConfigurationSheetAsync(filePath, configurationSheetData);
        }
    }
}

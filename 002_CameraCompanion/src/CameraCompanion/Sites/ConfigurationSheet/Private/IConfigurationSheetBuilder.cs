/*
 * Builds SiteSheetData from a set of camera configurations.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    using System.Collections.Generic;

    internal interface IConfigurationSheetBuilder
    {
        SiteSheetData BuildSiteSheetData(IEnumerable<CameraConfigurationData> cameraConfigurations);
    }
}

/*
 * Product-level string setting whose default is the default site name taken from the project
 * resources.
 */
using CameraCompanion.Properties;
using CameraCompanion.Sites.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class DefaultSiteName : ProductSetting<string>, IDefaultSiteName
    {
        public DefaultSiteName()
            : base(Resources.Default_CameraCompanion_Site_Name)
        {
        }
    }
}

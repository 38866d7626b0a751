/*
 * Per-site application-scope boolean setting, false by default, exposed as IConfigurationAccess.
 * SettingsService stores values under the setting's type name, so the key here is
 * ConfigurationAccess.
 */
using CameraCompanion.Sites.Access.Workspace;
using Common.Settings;

namespace CameraCompanion.Settings
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification = "This is convenient to implement all settings in the same file")]
    internal class ConfigurationAccess : ApplicationSiteSetting<bool>, IConfigurationAccess
    {
        public ConfigurationAccess()
            : base(false)
        {
        }
    }
}

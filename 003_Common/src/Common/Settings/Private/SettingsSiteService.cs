/*
 * Holds the current site name, which starts as "default" and can be replaced with any value.
 */
namespace Common.Settings.Private
{
    internal class SettingsSiteService : ISettingsSiteService
    {
        private const string DefaultSiteName = "default";

        public SettingsSiteService()
        {
            this.CurrentSiteName = DefaultSiteName;
        }

        public string CurrentSiteName { get; set; }
    }
}

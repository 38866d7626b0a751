/*
 * Reads and writes the current site through the current-settings-group setting, converting the
 * stored group to a Site and back.
 */
using System;
using Common.Settings;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// The current site, kept in the application setting of the current settings group.
    /// </summary>
    internal class CurrentSite : ICurrentSite
    {
        private readonly ICurrentSettingsGroupSetting setting;
        private readonly ISettingsService settingsService;

        public CurrentSite(ICurrentSettingsGroupSetting setting, ISettingsService settingsService)
        {
            this.setting = setting;
            this.settingsService = settingsService;
        }

        public Site Value
        {
            get
            {
                var group = setting.Value;
                // Both a missing group and a group whose Id is Guid.Empty count as no current
                // site, so the getter returns null.
                return group == null || group.Id == Guid.Empty ? null : new Site(group.Name, group.Id, group.InternetId, group.InternetVersion);
            }
            // Assigning null stores a new empty group rather than null.
            set { settingsService.WriteSetting(setting, value == null ? new SettingsGroupSerializable() : ToSettingsGroup(value)); }
        }

        /// <summary>
        /// SiteList uses this same conversion to store every site in its list.
        /// </summary>
        internal static SettingsGroupSerializable ToSettingsGroup(Site site)
        {
            return new SettingsGroupSerializable { Id = site.Id, Name = site.Name, InternetId = site.InternetId, InternetVersion = site.InternetVersion };
        }
    }
}

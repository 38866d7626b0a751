using System.Collections.Generic;
using System.Linq;
using Common.Settings;

namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// The list of sites, kept in the application setting of settings groups (one group per site).
    /// </summary>
    internal class SiteList : ISiteList
    {
        private readonly ISettingsGroupListSetting setting;
        private readonly ISettingsService settingsService;

        public SiteList(ISettingsGroupListSetting setting, ISettingsService settingsService)
        {
            this.setting = setting;
            this.settingsService = settingsService;
        }

        public IList<Site> Value
        {
            get { return setting.Value.List.Select(group => new Site(group.Name, group.Id, group.InternetId, group.InternetVersion)).ToList(); }
            set { settingsService.WriteSetting(setting, new SerializableList<SettingsGroupSerializable>(value.Select(CurrentSite.ToSettingsGroup))); }
        }
    }
}

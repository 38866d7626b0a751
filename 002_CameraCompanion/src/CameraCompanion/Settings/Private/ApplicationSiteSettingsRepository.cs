/*
 * Reads and writes per-site settings in one grouped XML store, where each site is a group element
 * identified by an id attribute. Camera lists and internet site data are found by element name and
 * deserialized. Corrupt entries are logged and skipped rather than thrown. Writing internet sites
 * creates any missing groups, writes every entry, then saves once at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.InternetSites;
using Common.Settings;

namespace CameraCompanion.Settings.Private
{
    internal class ApplicationSiteSettingsRepository : GroupedSettingsRepository, IApplicationSiteSettingsRepository
    {
        public const string SettingsDescription = "ApplicationSiteSettings";

        private const string CameraListSetting = "CameraList";

        private const string InternetSiteSetting = "InternetSiteSetting";

        /// <summary>
        /// The base repository is opened on the current settings group's name and id, which are
        /// read from currentSettingsGroupSetting at construction time.
        /// </summary>
        public ApplicationSiteSettingsRepository(
            IApplicationSiteSettingsFileHandler settingsFileHandler,
            ISettingsSerializer settingsSerializer, 
            ISettingsUpgradeService settingsUpgradeService, 
            ISettingsVersion settingsVersion, 
            ICurrentSettingsGroupSetting currentSettingsGroupSetting) :
            base(settingsFileHandler, settingsSerializer, settingsUpgradeService, settingsVersion, currentSettingsGroupSetting.Value.Name, currentSettingsGroupSetting.Value.Id)
        {
            Description = SettingsDescription;
        }

        /// <summary>
        /// Returns the cameras for one site. The result is an empty list when the group, its
        /// CameraList element or valid deserialized data is missing, and an empty Guid fails the
        /// precondition.
        /// </summary>
        public IEnumerable<StoredCamera> GetCamerasForSite(System.Guid id)
        {
            Parameter.Requires(id != System.Guid.Empty);

            var groupElement = GetGroupElementById(id);
            if (groupElement == null)
            {
                return new List<StoredCamera>();
            }

            // Descendants searches at any depth and FirstOrDefault takes the first match, so only
            // the first CameraList under the group is read.
            var cameraListElement = groupElement.Descendants(CameraListSetting).FirstOrDefault();
            if (cameraListElement == null)
            {
                return new List<StoredCamera>();
            }

            try
            {  
                var camerasSerializable = SettingsSerializer.Deserialize<SerializableList<CameraSerializable>>(InnerXml(cameraListElement)).List;
                // Select is deferred, so StoredCamera objects are created each time the caller
                // enumerates the result, not here.
                return camerasSerializable.Select(c => new StoredCamera(c));
            }
            catch (System.InvalidCastException exception)
            {
                Log.Warn(
                "The setting {0} seems to be corrupt in the settings file. The types does not match. Could not be deserialized. An empty list is returned instead. Exception {1}.",
                CameraListSetting, exception);
            }
            catch (System.InvalidOperationException exception)
            {
                Log.Warn(
                "The setting {0} seems to be corrupt in the settings file. Could not be deserialized. An empty list is returned instead. Exception {1}.",
                CameraListSetting, exception);
            }

            return new List<StoredCamera>();
        }

        /// <summary>
        /// Scans every group and collects one internet site from each group that has both an
        /// InternetSiteSetting element and an id attribute. Groups lacking either, or whose data
        /// fails to deserialize, are left out without notice.
        /// </summary>
        public System.Collections.Generic.IEnumerable<StoredInternetSite> GetAllInternetSites()
        {
            var sites = new List<StoredInternetSite>();

            foreach (var groupElement in GetAllGroupElements())
            {
                var internetSiteElement = groupElement.Descendants(InternetSiteSetting).FirstOrDefault();
                if (internetSiteElement != null)
                {
                    var groupId = groupElement.Attribute("id");
                    if (groupId != null)
                    {
                        var storedSite = DeserializeInternetSite(internetSiteElement, groupId);
                        if (storedSite != null)
                            sites.Add(storedSite);
                    }
                }
            }

            return sites;
        }

        /// <summary>
        /// For each entry, finds the site's group by SiteId, or creates one named after the
        /// internet site, then writes the setting into it. Save runs once after the loop, so an
        /// empty input still saves, and nothing is saved if a write throws part way.
        /// </summary>
        public void WriteInternetSites(IEnumerable<InternetSiteSerializableData> internetSites)
        {
            foreach (InternetSiteSerializableData data in internetSites)
            {
                var groupElement = GetGroupElementById(data.SiteId);
                if (groupElement == null)
                {
                    groupElement = CreateSettingsRootElement(data.SiteId, data.InternetSiteSerializable.Name);
                }

                this.WriteSetting(groupElement, InternetSiteSetting, data.InternetSiteSerializable);
            }

            Save();
        }

        /// <summary>
        /// Returns null on an InvalidCastException or InvalidOperationException, so
        /// GetAllInternetSites can skip that one site. Only these two exception types are caught;
        /// any others propagate to the caller.
        /// </summary>
        private StoredInternetSite DeserializeInternetSite(XElement internetSiteElement, XAttribute groupId)
        {
            try
            {
                InternetSiteSerializable internetSiteSerializable =
                    SettingsSerializer.Deserialize<InternetSiteSerializable>(InnerXml(internetSiteElement));
                return new StoredInternetSite(System.Guid.Parse(groupId.Value), internetSiteSerializable);
            }
            catch (System.InvalidCastException exception)
            {
                Log.Warn(
                    "The setting {0} seems to be corrupt in the settings file. The types do not match andcould not be deserialized. An empty list is returned instead. Exception: {1}.",
                    InternetSiteSetting, exception);

            }
            catch (System.InvalidOperationException exception)
            {
                Log.Warn(
                    "The setting {0} seems to be corrupt in the settings file. Could not be deserialized. An empty list is returned instead. Exception: {1}.",
                    InternetSiteSetting, exception);

            }

            return null;
        }
    }
}

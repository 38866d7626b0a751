using System;
using System.Xml.Serialization;

namespace CameraCompanion.RemoteAccess
{
    [Serializable]
    public class RemoteAccessSettingsSerializable
    {
        /// <summary>
        /// The program version (major.minor) that last brought the site's Remote Access ACAPs up to date.
        /// </summary>
        [XmlIgnore]
        public Version LatestAccVersionRemoteAccessUpgraded { get; set; }

        /// <summary>
        /// <see cref="LatestAccVersionRemoteAccessUpgraded"/> as written in the settings file (the XML serializer writes no
        /// <see cref="Version"/>).
        /// </summary>
        [XmlElement("LatestAccVersionRemoteAccessUpgraded")]
        public string LatestAccVersionRemoteAccessUpgradedText
        {
            get { return LatestAccVersionRemoteAccessUpgraded?.ToString(); }
            set { LatestAccVersionRemoteAccessUpgraded = string.IsNullOrEmpty(value) ? null : Version.Parse(value); }
        }
    }
}

/*
 * A group record that XmlSerializer writes under a SettingsGroup root. Id and Name default to
 * Guid.Empty and an empty string, and InternetId stays null.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Common.Settings
{
    [Serializable]
    [XmlRoot("SettingsGroup")]
    public class SettingsGroupSerializable : ISettingsGroup
    {
        public SettingsGroupSerializable()
        {
            this.Id = Guid.Empty;
            this.Name = string.Empty;
        }

        [XmlElement("Id")]
        public Guid Id { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("InternetId")]
        public string InternetId { get; set; }

        /// <summary>
        /// Not serialized itself; the value is kept as InternetVersionString in invariant culture.
        /// A stored "7" reads as 7, while null, empty or non-numeric text reads as null. Setting
        /// null stores null.
        /// </summary>
        [XmlIgnore]
        public int? InternetVersion
        {
            get
            {
                int result;
                if (Int32.TryParse(this.InternetVersionString, out result))
                {
                    return result;
                }
                return null;
            }
            set
            {
                this.InternetVersionString = value != null ? value.Value.ToString(CultureInfo.InvariantCulture) : null;
            }
        }

        [XmlElement("InternetVersion")]
        public string InternetVersionString { get; set; }
    }
}

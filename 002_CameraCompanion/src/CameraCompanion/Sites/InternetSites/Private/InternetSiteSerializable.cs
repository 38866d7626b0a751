/*
 * XML form of an internet site, holding id, name, version, local version and a serializable camera
 * list under the Cameras element. InternetSite's constructor reads Cameras.List from it, so
 * Cameras must be set before that conversion.
 */
namespace CameraCompanion.Sites.InternetSites
{
    using System;
    using System.Globalization;
    using System.Xml.Serialization;
    using global::Common.Settings;

    [Serializable]
    [XmlRoot("InternetSite")]
    public class InternetSiteSerializable
    {
        [XmlElement("Id")]
        public string Id { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Version")]
        public int Version { get; set; }

        [XmlElement("LocalVersion")]
        public int LocalVersion { get; set; }

        [XmlElement("Cameras")]
        public SerializableList<InternetCameraSerializable> Cameras { get; set; }

        /// <summary>
        /// Leaves out the cameras, unlike InternetSite.ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "Id: {0}, Name: {1}, Version: {2}, LocalVersion: {3}",
                Id,
                Name,
                Version,
                LocalVersion);
        }
    }
}

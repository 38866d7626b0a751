/*
 * Holds default stream profile settings read from or written to XML under the root element
 * StreamProfile. Resolution and encoding stay plain strings, and NamePrefix is stored in place of
 * a full name.
 */
using System.Xml.Serialization;

namespace CameraCompanion.Media.StreamProfiles
{
    [System.Serializable]
    [XmlRoot("StreamProfile")]
    public class DefaultStreamProfile
    {
        [XmlElement("NamePrefix")]
        public string NamePrefix { get; set; }

        [XmlElement("Id")]
        public string Id { get; set; }

        [XmlElement("Description")]
        public string Description { get; set; }

        [XmlElement("FrameRate")]
        public int FrameRate { get; set; }

        [XmlElement("VideoResolution")]
        public string VideoResolution { get; set; }

        [XmlElement("VideoEncoding")]
        public string VideoEncoding { get; set; }
    }
}

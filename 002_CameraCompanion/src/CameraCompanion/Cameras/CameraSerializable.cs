/*
 * The XML form of a camera under a root element named Camera, with the id stored as a string
 * element named Id. Connection credentials are not part of this form.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace CameraCompanion.Cameras
{
    [Serializable]
    [XmlRoot("Camera")]
    public class CameraSerializable
    {
        /// <summary>
        /// The getter parses IdString on every read, and Guid.Parse throws on a null or malformed
        /// value. The setter stores CameraId.ToString, which is the Guid's default hyphenated form.
        /// </summary>
        [XmlIgnore]
        public CameraId Id
        {
            get { return new CameraId(Guid.Parse(IdString)); }
            set { IdString = value.ToString(); }
        }

        [XmlElement("Id")]
        public string IdString { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Address")]
        public string Address { get; set; }

        [XmlElement("Port")]
        public int Port { get; set; }

        [XmlElement("SerialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("VideoSourceIndex")]
        public int VideoSourceIndex { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} '{1}' serial {2} source {3} at {4}:{5}",
                IdString, Name, SerialNumber, VideoSourceIndex, Address, Port);
        }
    }
}

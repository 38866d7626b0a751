/*
 * Stores a camera's aspect ratio as XML under the root element CameraAspectRatio. Id is serialized
 * through the IdString element. Reading Id parses IdString as a Guid on every access, so it throws
 * when IdString is null or not a Guid.
 */
using System;
using System.Xml.Serialization;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Media.StreamProfiles
{
    [Serializable]
    [XmlRoot("CameraAspectRatio")]
    public class CameraAspectRatio
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances.
        /// </summary>
        public CameraAspectRatio()
        { }

        public CameraAspectRatio(CameraId id, AspectRatio aspectRatio)
        {
            Id = id;
            AspectRatio = aspectRatio;
        }

        [XmlIgnore]
        public CameraId Id
        {
            get { return new CameraId(Guid.Parse(IdString)); }
            set { IdString = value.ToString(); }
        }

        [XmlElement("Id")]
        public string IdString { get; set; }
        
        [XmlElement("AspectRatio")]
        public AspectRatio AspectRatio { get; set; }
    }
}

/*
 * XML-serializable hardware decoding settings: an enabled flag and an adapter id under a
 * HardwareDecoding root element.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Media.Video
{
    [Serializable]
    [XmlRoot("HardwareDecoding")]
    public class HardwareDecodingSerializable
    {
        [XmlElement("Enabled")]
        public bool IsEnabled { get; set; }

        [XmlElement("AdapterId")]
        public uint AdapterId { get; set; }
    }
}

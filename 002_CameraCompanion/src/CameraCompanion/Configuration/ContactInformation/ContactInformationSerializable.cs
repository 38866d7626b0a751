/*
 * Maps a contact-information record to XML under a ContactInformation root with three string
 * elements, plus a computed flag that is left out of the XML.
 */
using System;
using System.Xml.Serialization;

namespace CameraCompanion.Configuration.ContactInformation
{
    [Serializable]
    [XmlRoot("ContactInformation")]
    public class ContactInformationSerializable
    {
        [XmlElement("CompanyName")]
        public string CompanyName { get; set; }

        [XmlElement("ContactInformationDetails")]
        public string ContactInformationDetails { get; set; }

        [XmlElement("PictureFilePath")]
        public string PictureFilePath { get; set; }

        /// <summary>
        /// Only CompanyName decides this, so a record with details or a picture but a blank or
        /// whitespace-only name still gives false.
        /// </summary>
        [XmlIgnore]
        public bool HasContactInformation => 
            !string.IsNullOrWhiteSpace(CompanyName);
    }
}

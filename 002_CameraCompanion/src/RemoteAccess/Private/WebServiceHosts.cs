namespace CameraCompanion.RemoteAccess.Private.TelvonexWebHostAddresses
{
    using global::Common.Settings;
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Holds addresses for Telvonex web service hosts.
    /// </summary>
    [Serializable]
    [XmlRoot("WebServiceHosts")]
    public class WebServiceHosts
    {
        /// <summary>
        /// Stores the addresses for webservices.
        /// </summary>
        [XmlElement("TelvonexWebServiceHosts")]
        public SerializableList<string> TelvonexWebServiceHosts
        {
            // The XML name comes from the attribute, so renaming the property keeps stored files
            // readable. Changing the attribute string does not.
            get;
            set;
        }

        /// <summary>
        /// Stores the addresses for the soap web service.
        /// </summary>
        [XmlElement("TelvonexSoapWebServiceHost")]
        public string TelvonexSoapWebServiceHost
        {
            // The element name is fixed by the attribute, independent of the property name.
            get;
            set;
        }
    }
}

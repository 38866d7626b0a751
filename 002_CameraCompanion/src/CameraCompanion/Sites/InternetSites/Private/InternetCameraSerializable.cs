/*
 * XML form of an internet camera. Addresses and ports are stored as string elements and exposed
 * through XmlIgnore typed properties that convert on every get and set. Missing or unparsable text
 * therefore reads back as null instead of failing deserialization. Serial number, name, host name,
 * video source index and the manual endpoint serialize directly.
 */
namespace CameraCompanion.Sites.InternetSites
{
    using System;
    using System.Globalization;
    using System.Net;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("InternetCamera")]
    public class InternetCameraSerializable
    {
        [XmlElement("SerialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("VideoSourceIndex")]
        public int VideoSourceIndex { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("HostName")]
        public string HostName { get; set; }

        [XmlIgnore]
        public IPAddress LocalAddress
        {
            get { return GetIpAddressOrNull(LocalAddressString); }
            set { LocalAddressString = GetAddressStringOrNull(value); }
        }

        /// <summary>
        /// The XML element name differs from the property name, and existing files are read by that
        /// element name.
        /// </summary>
        [XmlElement("localAddressInOriginalSite")]
        public string LocalAddressString { get; set; }

        [XmlIgnore]
        public int? LocalPort
        {
            // Stored text "8080" reads back as 8080, while a missing or non-numeric value reads as
            // null.
            get { return GetPortOrNull(LocalPortString); }
            set { LocalPortString = GetPortStringOrNull(value); }
        }

        [XmlElement("LocalPort")]
        public string LocalPortString { get; set; }

        [XmlIgnore]
        public IPAddress ExternalAddress
        {
            get { return GetIpAddressOrNull(ExternalAddressString); }
            set { ExternalAddressString = GetAddressStringOrNull(value); }
        }

        [XmlElement("ExternalAddress")]
        public string ExternalAddressString { get; set; }

        [XmlIgnore]
        public int? ExternalPort
        {
            get { return GetPortOrNull(ExternalPortString); }
            set { ExternalPortString = GetPortStringOrNull(value); }
        }

        [XmlElement("ExternalPort")]
        public string ExternalPortString { get; set; }

        [XmlElement("ManualAddress")]
        public string ManualAddress { get; set; }

        [XmlElement("ManualPort")]
        public int ManualPort { get; set; }

        public override string ToString()
        {
            // Goes through the typed properties, so null addresses and ports appear as empty text
            // in the result.
            return string.Format(CultureInfo.InvariantCulture, "Serial: {0}, Local address {1}:{2}, External address {3}:{4}, hostname={5}",
                SerialNumber, LocalAddress, LocalPort, ExternalAddress, ExternalPort, HostName);
        }

        private static string GetAddressStringOrNull(IPAddress address)
        {
            if (address != null)
            {
                return address.ToString();
            }

            return null;
        }

        private static IPAddress GetIpAddressOrNull(string address)
        {
            IPAddress result;

            // Null is swapped for an empty string before parsing; either way TryParse fails and
            // null is returned.
            if (IPAddress.TryParse(address ?? string.Empty, out result))
            {
                return result;
            }

            return null;
        }

        private static string GetPortStringOrNull(int? port)
        {
            if (port.HasValue)
            {
                return port.ToString();
            }

            return null;
        }

        private static int? GetPortOrNull(string port)
        {
            int result;

            // int.TryParse returns false for null or non-numeric text, so no exception escapes
            // here.
            if (int.TryParse(port, out result))
            {
                return result;
            }

            return null;
        }
    }
}

// Stand-in for a network device's UPnP description document and presentation page.
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// The UPnP device description document (served without credentials) and the presentation page of a device.
    /// </summary>
    internal static class DeviceDescription
    {
        public const string Path = "/rootdesc.xml";

        /// <summary>The search target that the program's camera search sends; cameras answer it, a NAS does not.</summary>
        public const string CameraServiceType = "urn:telvonex-com:service:BasicService:1";

        public const string DeviceType = "urn:schemas-upnp-org:device:Basic:1";

        public static HttpResponse Document(StandInDevice device)
        {
            XNamespace upnp = "urn:schemas-upnp-org:device-1-0";
            var description = new XElement(upnp + "device",
                new XElement(upnp + "deviceType", DeviceType),
                new XElement(upnp + "friendlyName", device.FriendlyName),
                new XElement(upnp + "manufacturer", device.Manufacturer),
                new XElement(upnp + "modelDescription", device.GetParameter("Brand.ProdType") ?? device.Model),
                new XElement(upnp + "modelName", device.Model),
                new XElement(upnp + "modelNumber", device.Model),
                new XElement(upnp + "serialNumber", device.SerialNumber),
                new XElement(upnp + "UDN", device.UniqueDeviceName),
                new XElement(upnp + "presentationURL", device.BaseUri.ToString()));
            if (device.IsCamera)
            {
                description.Add(new XElement(upnp + "serviceList",
                    new XElement(upnp + "service",
                        new XElement(upnp + "serviceType", CameraServiceType),
                        new XElement(upnp + "serviceId", "urn:telvonex-com:serviceId:BasicServiceId"))));
            }

            var document = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(upnp + "root",
                    new XElement(upnp + "specVersion", new XElement(upnp + "major", 1), new XElement(upnp + "minor", 0)),
                    new XElement(upnp + "URLBase", device.BaseUri.ToString()),
                    description));
            return new HttpResponse(200, "OK", "text/xml; charset=utf-8",
                Encoding.UTF8.GetBytes(document.Declaration + "\r\n" + document.ToString()));
        }

        public static HttpResponse PresentationPage(StandInDevice device)
        {
            var name = WebUtility.HtmlEncode(device.FriendlyName);
            return HttpResponse.Text("<html><head><title>" + name + "</title></head><body><h1>" + name + "</h1><p>"
                + WebUtility.HtmlEncode(device.Model + ", serial number " + device.SerialNumber + ", firmware " + device.Firmware)
                + "</p></body></html>\r\n", contentType: "text/html");
        }
    }
}

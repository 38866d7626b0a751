// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Sites): a site kept with the maker's web services and its cameras.
using System.Collections.Generic;
using System.Net;

namespace Telvonex.Web.Sites
{
    public class Site
    {
        public Site(string siteId, int version, string name, IEnumerable<Camera> cameras)
        {
            Id = siteId;
            Version = version;
            Name = name;
            Cameras = cameras;
        }

        public string Id { get; private set; }

        public int Version { get; private set; }

        public string Name { get; private set; }

        public IEnumerable<Camera> Cameras { get; private set; }

        public override string ToString()
        {
            return Name + ", Id: " + Id + ", version: " + Version;
        }
    }

    /// <summary>
    /// A camera of a site: the address it was added with, and the addresses its remote-access service reports (none here).
    /// </summary>
    public class Camera
    {
        public Camera(string serialNumber, string name, int videoSource, string manualAddress, int manualPort)
        {
            SerialNumber = serialNumber;
            Name = name;
            VideoSource = videoSource;
            ManualAddress = manualAddress;
            ManualPort = manualPort;
        }

        public string SerialNumber { get; private set; }

        public string Name { get; private set; }

        public int VideoSource { get; private set; }

        public string ManualAddress { get; private set; }

        public int ManualPort { get; private set; }

        public string HostName { get; set; }

        public IPAddress LocalAddress { get; set; }

        public int? LocalPort { get; set; }

        public IPAddress ExternalAddress { get; set; }

        public int? ExternalPort { get; set; }
    }
}

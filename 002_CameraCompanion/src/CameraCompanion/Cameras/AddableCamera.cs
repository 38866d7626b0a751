using System;
using System.Net;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// A camera chosen in the add cameras wizard, ready to join the current site's list. It is reached at
    /// <see cref="Address"/> now; a camera that comes from another site is kept in the list at its address in that site.
    /// </summary>
    public class AddableCamera
    {
        private readonly string name;
        private readonly NetworkCredential credentials;
        private readonly int videoSourceIndex;
        private readonly string localAddress;

        public AddableCamera(string name, string address, int port, string serialNumber, NetworkCredential credentials, int videoSourceIndex, string localAddressInOriginalSite)
        {
            this.name = name;
            this.credentials = credentials;
            this.videoSourceIndex = videoSourceIndex;
            this.localAddress = string.IsNullOrEmpty(localAddressInOriginalSite) ? address : localAddressInOriginalSite;
            Address = address;
            Port = port;
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; private set; }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public Camera ToCameraWithLocalAddress()
        {
            return new Camera(new CameraId(Guid.NewGuid()), name, localAddress, Port, SerialNumber, credentials, videoSourceIndex);
        }
    }
}

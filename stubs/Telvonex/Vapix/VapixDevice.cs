// Stand-in for the maker's library Telvonex.Vapix: the address of a device that the Vapix clients send their HTTP requests to.
using System.Net;

namespace Telvonex.Vapix
{
    public enum VapixSecurityMode
    {
        None,
        Plain,
        Http,
        HttpDigest
    }

    public class VapixDevice
    {
        public VapixDevice(string address, int port, NetworkCredential credentials, VapixSecurityMode securityMode = VapixSecurityMode.None, IWebProxy proxy = null)
        {
            Address = address;
            Port = port;
            Credentials = credentials;
            SecurityMode = securityMode;
            Proxy = proxy;
        }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public NetworkCredential Credentials { get; private set; }

        public VapixSecurityMode SecurityMode { get; private set; }

        public IWebProxy Proxy { get; private set; }

        public VapixDevice ToRootDevice()
        {
            return new VapixDevice(Address, Port, Credentials, SecurityMode, Proxy);
        }

        public override string ToString()
        {
            return Address + ":" + Port;
        }
    }

    public class VapixVideoSource : VapixDevice
    {
        public VapixVideoSource(string address, int port, NetworkCredential credentials, int videoSourceIndex)
            : base(address, port, credentials)
        {
            VideoSourceIndex = videoSourceIndex;
        }

        public int VideoSourceIndex { get; private set; }
    }

    public class VapixCamera : VapixVideoSource
    {
        public VapixCamera(string address, int port, NetworkCredential credentials, int videoSourceIndex, bool isMultiplePortDevice, bool isMultipleViewDevice)
            : base(address, port, credentials, videoSourceIndex)
        {
            IsMultiplePortDevice = isMultiplePortDevice;
            IsMultipleViewDevice = isMultipleViewDevice;
        }

        public bool IsMultiplePortDevice { get; private set; }

        public bool IsMultipleViewDevice { get; private set; }

        public bool IsMultiplePortButNotMultipleView
        {
            get { return IsMultiplePortDevice && !IsMultipleViewDevice; }
        }
    }
}

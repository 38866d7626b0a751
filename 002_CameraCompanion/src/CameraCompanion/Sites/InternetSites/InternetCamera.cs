/*
 * Describes one camera reachable over the internet: serial number, display name, video source
 * index, and several ways to reach it. These are a host name, local and external address/port
 * pairs that may be null, and a required manual address and port. The second constructor builds a
 * camera from its XML-serializable counterpart by forwarding every field to the first, so both
 * paths pass the same argument checks.
 */
namespace CameraCompanion.Sites.InternetSites
{
    using System.Net;
    using Telvonex.Core.Contracts;

    public class InternetCamera
    {
        public InternetCamera(string serialNumber, string name, int videoSource, string manualAddress, int manualPort, string hostName, IPAddress localAddress, int? localPort, IPAddress externalAddress, int? externalPort)
        {
            // Serial number, name and manual address must be non-blank, the video source index
            // zero or above, and the manual port positive. Host name and the local and external
            // endpoints are not checked and may be null.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Parameter.Requires(videoSource >= 0);
            Parameter.RequiresNotNullOrWhiteSpace(manualAddress);
            Parameter.Requires(manualPort > 0);

            SerialNumber = serialNumber;
            Name = name;
            VideoSource = videoSource;
            HostName = hostName;

            LocalAddress = localAddress;
            LocalPort = localPort;

            ExternalAddress = externalAddress;
            ExternalPort = externalPort;

            ManualAddress = manualAddress;
            ManualPort = manualPort;
        }

        /// <summary>
        /// The main constructor's checks apply here too, so a stored camera with ManualPort 0 fails
        /// instead of loading.
        /// </summary>
        public InternetCamera(InternetCameraSerializable internetCameraSerializable)
            : this(
                internetCameraSerializable.SerialNumber,
                internetCameraSerializable.Name,
                internetCameraSerializable.VideoSourceIndex,
                internetCameraSerializable.ManualAddress,
                internetCameraSerializable.ManualPort,
                internetCameraSerializable.HostName,
                internetCameraSerializable.LocalAddress,
                internetCameraSerializable.LocalPort,
                internetCameraSerializable.ExternalAddress,
                internetCameraSerializable.ExternalPort)
        { }

        public string SerialNumber { get; private set; }

        public string Name { get; private set; }

        public int VideoSource { get; private set; }

        public string HostName { get; private set; }

        public IPAddress LocalAddress { get; private set; }

        public int? LocalPort { get; private set; }

        public IPAddress ExternalAddress { get; private set; }

        public int? ExternalPort { get; private set; }

        public string ManualAddress { get; private set; }

        public int ManualPort { get; private set; }
    }
}

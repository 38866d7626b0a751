using System;
using System.Globalization;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// A camera as the site's camera list keeps it: without credentials, with the address it was added with.
    /// </summary>
    public class StoredCamera
    {
        public StoredCamera(CameraSerializable cameraSerializable)
            : this(cameraSerializable.Id, cameraSerializable.Name, cameraSerializable.Address, cameraSerializable.Port,
                cameraSerializable.SerialNumber, cameraSerializable.VideoSourceIndex)
        {
        }

        public StoredCamera(Camera camera)
            : this(camera.Id, camera.Name, camera.Address, camera.Port, camera.SerialNumber, camera.VideoSourceIndex)
        {
        }

        /// <summary>
        /// A camera of the internet site that the local list does not hold yet, at the address set for it in the site.
        /// </summary>
        public StoredCamera(InternetCamera internetCamera)
            : this(new CameraId(Guid.NewGuid()), internetCamera.Name, internetCamera.ManualAddress, internetCamera.ManualPort,
                internetCamera.SerialNumber, internetCamera.VideoSource)
        {
        }

        private StoredCamera(CameraId id, string name, string address, int port, string serialNumber, int videoSourceIndex)
        {
            Id = id;
            Name = name;
            Address = address;
            Port = port;
            SerialNumber = serialNumber;
            VideoSourceIndex = videoSourceIndex;
        }

        public CameraId Id { get; private set; }

        public string Name { get; private set; }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public string SerialNumber { get; private set; }

        public int VideoSourceIndex { get; private set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} '{1}' serial {2} source {3} at {4}:{5}",
                Id, Name, SerialNumber, VideoSourceIndex, Address, Port);
        }
    }
}

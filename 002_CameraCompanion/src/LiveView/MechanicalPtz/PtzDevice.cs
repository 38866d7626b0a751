/*
 * Holds a camera's id, address, port, credentials and video source index, fixed at construction,
 * and builds the video source the PTZ client addresses.
 */
using System.Net;
using CameraCompanion.Cameras;
using Telvonex.Vapix;

namespace CameraCompanion.LiveView.MechanicalPtz
{
    /// <summary>
    /// The video source of a camera that PTZ commands are sent to.
    /// </summary>
    internal class PtzDevice
    {
        public PtzDevice(CameraId id, string address, int port, NetworkCredential credentials, int videoSourceIndex)
        {
            this.Id = id;
            this.Address = address;
            this.Port = port;
            this.Credentials = credentials;
            this.VideoSourceIndex = videoSourceIndex;
        }

        public CameraId Id { get; private set; }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public NetworkCredential Credentials { get; private set; }

        public int VideoSourceIndex { get; private set; }

        /// <summary>
        /// Builds a new video source on every call from the address, port, credentials and video
        /// source index; the camera id is not part of it.
        /// </summary>
        public VapixVideoSource ToVapixVideoSource()
        {
            return new VapixVideoSource(this.Address, this.Port, this.Credentials, this.VideoSourceIndex);
        }
    }
}

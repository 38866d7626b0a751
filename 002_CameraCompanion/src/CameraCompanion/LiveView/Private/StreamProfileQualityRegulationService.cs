/*
 * Caps the live view stream quality for a camera: a camera reached remotely without a peer-to-peer
 * connection is held to low quality, and otherwise the requested quality passes through unchanged.
 */
using Telvonex.RemoteAccess.Connection;
using Telvonex.RemoteAccess.Device;

using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.RemoteAccess;

namespace CameraCompanion.LiveView.Private
{
    internal class StreamProfileQualityRegulationService : IStreamProfileQualityRegulationService
    {
        private readonly IPeerToPeerStatusService peerToPeerStatusService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;

        public StreamProfileQualityRegulationService(IPeerToPeerStatusService peerToPeerStatusService, IRemoteAccessInformationService remoteAccessInformationService)
        {
            this.peerToPeerStatusService = peerToPeerStatusService;
            this.remoteAccessInformationService = remoteAccessInformationService;
        }

        public StreamProfileQuality GetAllowedStreamProfileQuality(Camera camera, StreamProfileQuality requestedQuality)
        {
            // Local cameras qualify without any peer-to-peer lookup, because the ||
            // short-circuits; only remote cameras have their serial number wrapped in a
            // DeviceSerialNumber.
            bool hasDirectLocalAccess =
                !this.remoteAccessInformationService.IsRemote(camera)
                || this.peerToPeerStatusService.IsUsingPeerToPeer(new DeviceSerialNumber(camera.SerialNumber));

            //Enforce low quality when remote unless using P2P
            if (!hasDirectLocalAccess)
            {
                return StreamProfileQuality.Low;
            }
            // Reached for a local camera or a remote one on peer-to-peer, and the requested
            // quality is returned as given without being checked here.
            return requestedQuality;
        }
    }
}

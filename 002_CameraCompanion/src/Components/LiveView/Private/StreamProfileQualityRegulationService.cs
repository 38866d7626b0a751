/*
 * Decides which stream quality a camera may use. A camera reached over remote access without a
 * peer-to-peer link is held to the lowest quality; any other camera gets the requested quality
 * unchanged.
 */
namespace CameraCompanion.Components.LiveView.Private
{
	using Telvonex.RemoteAccess.Connection;
	using Telvonex.RemoteAccess.Device;

	using Services.Components.Cameras;
	using Services.Components.RemoteAccess;
	using Services.Components.StreamProfiles;

	internal class StreamProfileQualityRegulationService : IStreamProfileQualityRegulationService
	{
		private readonly IPeerToPeerStatusService peerToPeerStatusService;
		private readonly IRemoteAccessInformationService remoteAccessInformationService;

		public StreamProfileQualityRegulationService(
			IPeerToPeerStatusService peerToPeerStatusService,
			IRemoteAccessInformationService remoteAccessInformationService)
		{
			this.peerToPeerStatusService = peerToPeerStatusService;
			this.remoteAccessInformationService = remoteAccessInformationService;
		}

		public StreamProfileQuality GetAllowedStreamProfileQuality(
			Camera camera,
			StreamProfileQuality requestedQuality)
		{
			// The peer-to-peer check runs only for remote cameras, because && stops at a false
			// first operand; a local camera gets its requested quality whatever the peer-to-peer
			// state.
			var isUsingRemoteAccessAndNoP2P =
				this.remoteAccessInformationService.IsRemote(camera) &&
				this.peerToPeerStatusService.IsUsingPeerToPeer(new DeviceSerialNumber(camera.SerialNumber)) == false;
			if (isUsingRemoteAccessAndNoP2P)
			{
				return StreamProfileQuality.Lowest;
			}

			return requestedQuality;
		}
	}
}

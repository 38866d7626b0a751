/*
 * Immutable record of one internet camera as seen from a site. It holds the serial number, site
 * name, camera name, addressing details (host name, external address, external port) and video
 * source index, plus a flag that defaults to false.
 */
using Telvonex.Core.Contracts;

namespace CameraCompanion.Components.SetupWizard.AddCameras.OtherSites
{
	public class InternetCameraInfo
	{
		/// <summary>
		/// Serial number, site name and camera name must be non-null and not whitespace; host name
		/// and external address are stored unchecked.
		/// </summary>
		public InternetCameraInfo(string serialNumber, string siteName, string cameraName, string hostName,
		                          string externalAddress, int externalPort, int videoSourceIndex, bool isAddedFromOtherSite = false)
		{
			Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
			Parameter.RequiresNotNullOrWhiteSpace(siteName, nameof(siteName));
			Parameter.RequiresNotNullOrWhiteSpace(cameraName, nameof(cameraName));

			this.SerialNumber = serialNumber;
			this.SiteName = siteName;
			this.CameraName = cameraName;
			this.HostName = hostName;
			this.ExternalAddress = externalAddress;
			this.ExternalPort = externalPort;
			this.VideoSourceIndex = videoSourceIndex;
			this.IsAddedFromOtherSite = isAddedFromOtherSite;
		}

		public string SerialNumber { get; private set; }
		public string SiteName { get; private set; }
		public string CameraName { get; private set; }
		public string HostName { get; private set; }
		public string ExternalAddress { get; private set; }
		public int ExternalPort { get; private set; }
		public int VideoSourceIndex { get; private set; }
		public bool IsAddedFromOtherSite { get; private set; }
	}
}

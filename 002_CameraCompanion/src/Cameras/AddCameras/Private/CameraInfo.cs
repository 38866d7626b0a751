/*
 * An immutable record of a camera's address, port, identity, firmware, capability flags and view
 * areas. The main constructor checks the required text fields and a positive video source count
 * before storing the values. The copy constructor sends every value back through it, so the result
 * has the same data and only the other-site flag differs.
 */
namespace CameraCompanion.Cameras.AddCameras.Private
{
	using System.Collections.Generic;

	using Telvonex.Core.Contracts;

	public class CameraInfo
	{
		public CameraInfo(string address, int port, string serialNumber, int videoSourceCount, string firmwareVersion, string modelName, bool hasPirSupport, bool hasLocalStorage, bool isMultipleViewDevice, IEnumerable<string> viewAreaNames, IEnumerable<bool> viewAreaEnabledParameters, bool isAddedFromOtherSite = false)
		{
			Parameter.RequiresNotNullOrWhiteSpace(address);
			Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
			Parameter.RequiresNotNullOrWhiteSpace(modelName);
			Parameter.RequiresNotNullOrWhiteSpace(firmwareVersion);
			// A count of 0, for example, fails here, and the message shows the 0.
			Parameter.Requires(videoSourceCount > 0, "videoSourceCount must be greater than 0 but was {0}", videoSourceCount);
            // Only the names sequence is null-checked, while the enabled-flags sequence and the
            // port are stored as given.
            Parameter.RequiresNotNull(viewAreaNames);

			this.Address = address;
			this.Port = port;
			this.SerialNumber = serialNumber;
			this.VideoSourceCount = videoSourceCount;
			this.FirmwareVersion = firmwareVersion;
			this.ModelName = modelName;
			this.HasPirSupport = hasPirSupport;
			this.HasLocalStorage = hasLocalStorage;
			this.IsMultipleViewDevice = isMultipleViewDevice;
			// Both view area sequences are kept as the references passed in, and the constructor
			// makes no copy of them.
			this.ViewAreaNames = viewAreaNames;
			this.ViewAreaEnabledParameters = viewAreaEnabledParameters;
			this.IsAddedFromOtherSite = isAddedFromOtherSite;
		}

        /// <summary>
        /// The same checks run again through the main constructor, and the copy shares the source's
        /// view area sequences. A null cameraInfo throws while the arguments are read.
        /// </summary>
        public CameraInfo(CameraInfo cameraInfo, bool isAddedFromOtherSite)
            : this(cameraInfo.Address, cameraInfo.Port, cameraInfo.SerialNumber, cameraInfo.VideoSourceCount, cameraInfo.FirmwareVersion, cameraInfo.ModelName, cameraInfo.HasPirSupport, cameraInfo.HasLocalStorage, cameraInfo.IsMultipleViewDevice, cameraInfo.ViewAreaNames, cameraInfo.ViewAreaEnabledParameters, isAddedFromOtherSite)
        {
        }

        public string Address { get; private set; }

		public int Port { get; private set; }

		public string SerialNumber { get; private set; }

		public int VideoSourceCount { get; private set; }

		public string FirmwareVersion { get; private set; }

		public string ModelName { get; private set; }

		public bool HasPirSupport { get; private set; }

		public bool HasLocalStorage { get; private set; }

		public bool IsMultipleViewDevice { get; private set; }

		public IEnumerable<string> ViewAreaNames { get; private set; }

		public IEnumerable<bool> ViewAreaEnabledParameters { get; private set; }

		public bool IsAddedFromOtherSite { get; private set; }
	}
}

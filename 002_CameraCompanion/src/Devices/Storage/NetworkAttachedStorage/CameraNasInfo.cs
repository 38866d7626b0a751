using System.Net;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage
{
    /// <summary>
    /// A camera that records to a NAS: a new one (given a user of its own when the NAS is configured) or one that records
    /// there already with the user, share and host it has.
    /// </summary>
    public class CameraNasInfo
    {
        public CameraNasInfo(string serialNumber, bool isNewCamera)
        {
            SerialNumber = serialNumber;
            IsNewCamera = isNewCamera;
        }

        public CameraNasInfo(string serialNumber, NetworkCredential credentials, string shareName, string host, bool isNewCamera = false)
            : this(serialNumber, isNewCamera)
        {
            Credentials = credentials;
            ShareName = shareName;
            Host = host;
        }

        public string SerialNumber { get; private set; }

        public bool IsNewCamera { get; private set; }

        /// <summary>The user the camera logs in to the share with (for a camera that records there already); null for a new one.</summary>
        public NetworkCredential Credentials { get; private set; }

        public string ShareName { get; private set; }

        public string Host { get; private set; }
    }
}

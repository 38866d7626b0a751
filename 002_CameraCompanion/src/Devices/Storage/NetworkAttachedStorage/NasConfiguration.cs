using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage
{
    /// <summary>
    /// What configuring a NAS for the cameras will do: the user and quota of each camera on the share, and the NAS it is done on.
    /// </summary>
    public class NasConfiguration
    {
        public NasConfiguration(NasCommunicationResult nasCommunicationResult)
        {
            NasCommunicationResult = nasCommunicationResult;
            UsersToAddOrModify = new List<NasCameraUser>();
        }

        internal NasConfiguration(INasApi api, NasDeviceToken token, string shareName, IEnumerable<NasCameraUser> users)
            : this(NasCommunicationResult.Success)
        {
            Api = api;
            Token = token;
            ShareName = shareName;
            UsersToAddOrModify = users.ToList();
        }

        public NasCommunicationResult NasCommunicationResult { get; private set; }

        public IList<NasCameraUser> UsersToAddOrModify { get; private set; }

        internal INasApi Api { get; private set; }

        internal NasDeviceToken Token { get; private set; }

        internal string ShareName { get; private set; }
    }

    /// <summary>
    /// The NAS user of one camera: its name, its (new) password, its quota and what it uses of it now.
    /// </summary>
    public class NasCameraUser
    {
        public NasCameraUser(string cameraSerialNumber, string userName, string password, int quotaSizeMB, int quotaUsedMB, bool isOnNas)
        {
            CameraSerialNumber = cameraSerialNumber;
            UserName = userName;
            Password = password;
            QuotaSizeMB = quotaSizeMB;
            QuotaUsedMB = quotaUsedMB;
            IsOnNas = isOnNas;
        }

        public string CameraSerialNumber { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public int QuotaSizeMB { get; private set; }

        public int QuotaUsedMB { get; private set; }

        /// <summary>Whether the NAS has the user already (it is changed, not added).</summary>
        public bool IsOnNas { get; private set; }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage
{
    /// <summary>
    /// What configuring a NAS for the cameras ended in, and the user each camera logs in to the share with.
    /// </summary>
    public class ConfigureNasResult
    {
        public ConfigureNasResult(NasCommunicationResult nasCommunicationResult, IEnumerable<CameraNasUser> cameraNasUsers)
        {
            NasCommunicationResult = nasCommunicationResult;
            CameraNasUsers = (cameraNasUsers ?? Enumerable.Empty<CameraNasUser>()).ToList();
        }

        public NasCommunicationResult NasCommunicationResult { get; private set; }

        public IEnumerable<CameraNasUser> CameraNasUsers { get; private set; }
    }

    /// <summary>
    /// The NAS user of one camera.
    /// </summary>
    public class CameraNasUser
    {
        public CameraNasUser(string cameraSerialNumber, string userName, string password)
        {
            CameraSerialNumber = cameraSerialNumber;
            UserName = userName;
            Password = password;
        }

        public string CameraSerialNumber { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }
    }
}

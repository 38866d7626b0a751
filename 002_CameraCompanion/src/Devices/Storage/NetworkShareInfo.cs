using System.Globalization;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// A network share as the user gives it: its name, host, share name and the account the cameras log in with.
    /// </summary>
    public class NetworkShareInfo
    {
        public NetworkShareInfo(string niceName, string address, string shareName, string userName = null, string password = null)
        {
            NiceName = niceName;
            Address = address;
            ShareName = shareName;
            UserName = userName;
            Password = password;
        }

        public string NiceName { get; private set; }

        /// <summary>The host (a name or an address).</summary>
        public string Address { get; private set; }

        public string ShareName { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        /// <summary>\\address\share</summary>
        public string Path => string.Format(CultureInfo.InvariantCulture, @"\\{0}\{1}", Address, ShareName);

        public bool IsAnonymousUser => string.IsNullOrEmpty(UserName);

        public override string ToString()
        {
            return Path;
        }
    }
}

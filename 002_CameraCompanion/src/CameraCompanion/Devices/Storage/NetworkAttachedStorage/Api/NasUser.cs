/*
 * Read-only snapshot of a NAS user account, with its password and two quota figures in megabytes,
 * total and used; only the user name is checked, and it must be non-blank text.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using Telvonex.Core.Contracts;

    public class NasUser
    {
        public NasUser(string userName, string password, int quotaSizeMB, int quotaUsedSizeMB)
        {
            Parameter.RequiresNotNullOrWhiteSpace(userName);
            
            this.UserName = userName;
            this.Password = password;
            this.QuotaSizeMB = quotaSizeMB;
            this.QuotaUsedSizeMB = quotaUsedSizeMB;
        }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public int QuotaSizeMB { get; private set; }

        public int QuotaUsedSizeMB { get; private set; }
    }
}

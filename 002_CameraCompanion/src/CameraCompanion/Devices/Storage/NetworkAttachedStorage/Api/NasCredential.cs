/*
 * Admin user name and password sent with each NAS request; only the name is guarded at
 * construction, and both stay settable afterwards.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using Telvonex.Core.Contracts;

    public class NasCredential
    {
        public NasCredential(string userName, string password)
        {
            Parameter.RequiresNotNull(userName);
            
            this.UserName = userName;
            this.Password = password;
        }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}

/*
 * Builds the list of user name and password pairs to try against a camera. The given password is
 * paired with the default user name and with the configured admin user name. When asked, the same
 * two user names then follow with the default password.
 */
namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using System.Collections.Generic;
    using System.Net;
    using Telvonex.Core.Contracts;
    using CameraCompanion.Cameras.AddCameras;
    using CameraCompanion.Sites.Access.Password;

    public class CredentialsProposer : ICredentialsProposer
    {
        private readonly IAdminUserNameSetting adminUserNameSetting;

        public CredentialsProposer(IAdminUserNameSetting adminUserNameSetting)
        {
            Parameter.RequiresNotNull(adminUserNameSetting, nameof(adminUserNameSetting));

            this.adminUserNameSetting = adminUserNameSetting;
        }

        /// <summary>
        /// The order is fixed: the given password pairs come first and the default password pairs
        /// last. If the admin setting equals the default user name, the list holds duplicate pairs.
        /// </summary>
        public IList<NetworkCredential> CreateSuggestedCredentials(string password, bool includeDefaultPassword)
        {
            var networkCredentials = new List<NetworkCredential>
            {
                new NetworkCredential(DefaultCredentials.TelvonexUserName, password),
                new NetworkCredential(this.adminUserNameSetting.Value, password)
            };

            if (includeDefaultPassword)
            {
                networkCredentials.Add(new NetworkCredential(DefaultCredentials.TelvonexUserName, DefaultCredentials.DefaultTelvonexPassword));
                networkCredentials.Add(new NetworkCredential(this.adminUserNameSetting.Value, DefaultCredentials.DefaultTelvonexPassword));
            }

            return networkCredentials;
        }
    }
}
